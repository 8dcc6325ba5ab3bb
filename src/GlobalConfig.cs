/*
 * Shared build and device flags, held as static fields and constants.
 */
using UnityEngine;

public class GlobalConfig {

	public static bool EASY_WIN = false;
	public const bool IS_EDITOR = false;
	public const bool IS_RELEASE = true;
	public static bool DISABLE_RESTORE = false;
	public static bool CAN_SUBS = false;
	public static bool IS_IPHONE = false;
	public static bool IS_IPHONEX = false;
}

/*
 * Plays a group of UI particle systems at the centre of a chosen parent. It moves this object
 * under that parent first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParticles : MonoBehaviour {
	public static UIParticles instance = null;
    [Header(" Particles ")]
	public ParticleSystem[] particles;
    public GameObject winEffect;

    void Awake() {
        instance = this;
    }

	/// <summary>
	/// A null parent moves the effect to the root. Being the first sibling draws it behind its
	/// siblings. The object must have a RectTransform.
	/// </summary>
	public void PlayParticles(Transform parent = null)
	{
		transform.SetParent(parent);			
		transform.SetAsFirstSibling();
		transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

		for (var i = 0; i < particles.Length; i++)
		{
			particles[i].Play();
		}
	}
}

using System;

/// <summary>
/// Attribute which can be added to methods that are called from native code.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="MonoPInvokeCallbackAttribute"/> class.
    /// </summary>
    /// <param name="type">The type which contains the native methods this delegate wraps.
    /// </param>
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}

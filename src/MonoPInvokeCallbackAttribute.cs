/// <summary>
/// Marker attribute that takes a type; its constructor stores nothing.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
	public MonoPInvokeCallbackAttribute(System.Type type)
	{
	}
}

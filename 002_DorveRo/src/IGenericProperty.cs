/// <summary>
/// Contract that exposes a single read-only property name string.
/// </summary>
public interface IGenericProperty
{
	string propertyName { get; }
}

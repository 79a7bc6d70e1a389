/// <summary>
/// The Singleton that files outside the DorveRo namespaces name (and the one `global::Singleton`
/// means). Being in the global namespace it is found before the Singletons the files' using lines
/// import, so files that import several DorveRo namespaces are not left with an ambiguous name. It
/// is DorveRo.Singleton, so each type still has one instance.
/// </summary>
public class Singleton<T> : DorveRo.Singleton<T> where T : class
{
}

public class Singleton<I, T> : DorveRo.Singleton<I, T> where T : I where I : class
{
}

/// <summary>
/// Applies tunables whose keys start with its prefix ("prefix:path:to:member") to the members the path names.
/// </summary>
public interface IVariableInjector
{
    string GetPrefix();

    void Inject(IValueProvider valueProvider, string key, params string[] path);
}

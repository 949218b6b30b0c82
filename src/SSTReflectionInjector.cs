/// <summary>
/// Injector registered under the prefix "scriptable". It hands the path parts after the prefix to
/// SSTReflectionUtil, which reads them as a type name, then a static member, then a chain of
/// members.
/// </summary>
public class SSTReflectionInjector : IVariableInjector
{
    private const string StaticInjectionPrefix = "scriptable";
    public SSTReflectionInjector()
    {
    }
    public string GetPrefix()
    {
        return StaticInjectionPrefix;
    }
    /**
	 * This entrypoint assumes a StaticMemberPath in the path variable,
	 * which means we want to find a class, then find a static member starting from that class.
	 */
    public void Inject(IValueProvider valueProvider, string key, params string[] path)
    {
        SSTReflectionUtil.SetPathThroughStaticMember(valueProvider, key, path);
    }
}

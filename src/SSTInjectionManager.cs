/*
 * Routes changed tunable keys to registered injectors by prefix. DataChanged first drops any test
 * suffix starting at the first "@", and it skips empty keys, keys without ':' and repeats. It then
 * splits the rest on ':'. When the first part matches a registered prefix, the remaining parts go
 * to that injector, together with the stripped key and the manager singleton as the value source.
 */
using System.Collections;
using System.Collections.Generic;

public class SSTInjectionManager
{
    private const char Separator = ':';

    private Dictionary<string, IVariableInjector> injectors = new Dictionary<string, IVariableInjector>();

    public SSTInjectionManager()
    {
    }

    private static readonly string[] KeySplitter = new[] { "@" };

    public void RegisterInjector(IVariableInjector injector)
    {
        // Registering a second injector with the same prefix replaces the first.
        injectors[injector.GetPrefix()] = injector;
    }

    public void DataChanged(ICollection keys)
    {
        HashSet<string> setOfKeysWithoutTestSuffixes = new HashSet<string>();
        foreach (string key in keys)
        {
            if (string.IsNullOrEmpty(key))
            {
                continue;
            }

            if (!key.Contains(Separator.ToString()))
            {
                // Note: Not necessarily a log error, this call may appear for the initial load even if the data is update to date
                continue;
            }

            /**
                * SST has "X@Y@Z" keys
                * where X is the actual key, and Y and Z are test assignment info.
                * We need to accept the @Y@Z version, but are only interested in X
                * to inject into our result, so we strip the following key going forward.
                */
            string keyWithoutTestSuffix = key.Split(KeySplitter, System.StringSplitOptions.None)[0];
            // For example, "scriptable:Cls:f@t@g" and "scriptable:Cls:f" both reduce to
            // "scriptable:Cls:f", and only the first one seen goes on.
            if (keyWithoutTestSuffix == null || setOfKeysWithoutTestSuffixes.Contains(keyWithoutTestSuffix))
            {
                // We only need to do the injection once for each key
                continue;
            }

            setOfKeysWithoutTestSuffixes.Add(keyWithoutTestSuffix);

            // Split on seperator
            string[] stringKeyParts = keyWithoutTestSuffix.Split(new[] {Separator});

            if (!injectors.ContainsKey(stringKeyParts[0]))
            {
                // Note: This is not a log error. We just didn't register an injector for this type.
                continue;
            }

            IVariableInjector injector = injectors[stringKeyParts[0]];
            // For "scriptable:Cls:field", newParams holds "Cls" and "field". A stripped key with
            // no ':' left, as from "p@a:b", splits into one part, so it has no parameters and is
            // skipped.
            string[] newParams = new string[stringKeyParts.Length - 1];
            if (newParams.Length < 1)
            {
                continue;
            }

            System.Array.Copy(stringKeyParts, 1, newParams, 0, stringKeyParts.Length - 1);
            injector.Inject(ServerSideTunablesManager.Instance, keyWithoutTestSuffix, newParams);
        }
    }
}

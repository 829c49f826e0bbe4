// The click listener a scene file keeps on a Button inside a prefab or a template: a target, a
// method name and one argument. Instantiate copies it with the prefab (the target remapped into the
// copy), and each copy adds its call to its own Button on Awake.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public class ClickCall : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Object target;
        [SerializeField] private string method;
        [SerializeField] private UnityEngine.Object objectArg;
        [SerializeField] private string arg;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(Call);
        }

        private void Call()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            foreach (MethodInfo m in target.GetType().GetMethods(flags))
            {
                if (m.Name != method)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0 && objectArg == null && arg == string.Empty)
                    args = null;
                else if (ps.Length == 1)
                    args = new[] { objectArg != null ? objectArg : Convert.ChangeType(arg, ps[0].ParameterType) };
                else
                    continue;
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            Debug.LogError("ClickCall: no " + method + " on " + target);
        }
    }
}

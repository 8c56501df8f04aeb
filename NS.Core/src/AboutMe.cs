/*
 * Exposes the assembly containing AboutMe, for reflection over its types.
 */
using System.Reflection;

namespace NS.Core
{
    public class AboutMe
    {
        public static Assembly Assembly { get => typeof(AboutMe).GetTypeInfo().Assembly; }
    }
}

// Stand-in for WPF's Application and ResourceDictionary (PresentationFramework), which Mono does not
// have: the members the updaters call (Application.Current.Resources[key]), so that their code runs in
// tests under Mono. Texts are kept as set; nothing is shown.
using System.Collections;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class ResourceDictionary
    {
        private readonly Hashtable _Items = new Hashtable();

        public object this[object key]
        {
            get { return _Items[key]; }
            set { _Items[key] = value; }
        }
    }
}

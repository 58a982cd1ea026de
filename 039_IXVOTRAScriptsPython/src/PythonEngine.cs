using Microsoft.Scripting.Hosting;
using Obdalio.Log;

namespace IXVOTRA.Scripts.Python
{
    /// <summary>
    /// Runs one IronPython script and keeps its scope (the script's globals). When the file changes it is
    /// run again into a fresh scope, between OnScriptChangedBeforeReload and OnScriptChangedAfterReload.
    /// A relative path is taken from the program's folder.
    /// </summary>
    public class PythonEngine
    {
        public delegate void ScriptChangedHandler(PythonEngine sender);

        public event ScriptChangedHandler OnScriptChangedBeforeReload;
        public event ScriptChangedHandler OnScriptChangedAfterReload;

        public string ScriptPath { get; }
        public ScriptEngine Engine { get; } = IronPython.Hosting.Python.CreateEngine();
        public ScriptScope Scope { get; private set; }

        readonly FileSystemWatcher _Watcher;
        readonly object _SyncObj = new object();

        public PythonEngine(string scriptPath)
        {
            ScriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptPath.Replace('\\', Path.DirectorySeparatorChar));
            Scope = Run();
            _Watcher = new FileSystemWatcher(Path.GetDirectoryName(ScriptPath), Path.GetFileName(ScriptPath));
            _Watcher.Changed += (s, e) => Reload();
            _Watcher.EnableRaisingEvents = true;
        }

        ScriptScope Run()
        {
            var scope = Engine.CreateScope();
            Engine.ExecuteFile(ScriptPath, scope);
            return scope;
        }

        void Reload()
        {
            lock (_SyncObj)
            {
                OnScriptChangedBeforeReload?.Invoke(this);
                try
                {
                    Scope = Run();
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
                OnScriptChangedAfterReload?.Invoke(this);
            }
        }
    }
}

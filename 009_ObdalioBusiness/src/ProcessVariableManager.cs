namespace Obdalio.Business
{
    /// <summary>
    /// 过程变量管理: a functional item's variables by name, and the references (PV, SV ...) that name
    /// one of them.
    /// </summary>
    public class ProcessVariableManager
    {
        private readonly Dictionary<string, TVar> _Vars = new Dictionary<string, TVar>();

        public ProcessVariableManager()
        {
            Ref = new ProcessVariableReferences(this);
        }

        public ProcessVariableReferences Ref { get; }

        /// <summary>
        /// null for a name that was never added.
        /// </summary>
        public TVar this[string name] => name != null && _Vars.TryGetValue(name, out var v) ? v : null;

        public bool ContainVariable(string name) => _Vars.ContainsKey(name);

        public void AddVariable(string name, TVar var) => _Vars[name] = var;
    }

    /// <summary>
    /// References such as "PV" to a variable of the manager; a reference may instead carry a variable of
    /// another manager (the "TV" companion of an HT channel).
    /// </summary>
    public class ProcessVariableReferences
    {
        private readonly ProcessVariableManager _VarMgr;
        private readonly Dictionary<string, (string VarName, TVar External)> _Refs = new Dictionary<string, (string, TVar)>();

        public ProcessVariableReferences(ProcessVariableManager varMgr)
        {
            _VarMgr = varMgr;
        }

        public void AddRefVar(string alias, string varName) => _Refs[alias] = (varName, null);

        public void AddRefVar(string alias, string varName, TVar externalVar) => _Refs[alias] = (varName, externalVar);

        public string GetReferedName(string alias) => _Refs.TryGetValue(alias, out var r) ? r.VarName : string.Empty;

        /// <summary>
        /// The referred variable; TVar.Empty (value NaN) while the reference or its variable is missing.
        /// </summary>
        public TVar this[string alias] => _Refs.TryGetValue(alias, out var r) ? r.External ?? _VarMgr[r.VarName] ?? TVar.Empty : TVar.Empty;

        /// <summary>
        /// 过程值 (the value shown).
        /// </summary>
        public TVar PV => this["PV"];

        /// <summary>
        /// 输出值 (the value handed on).
        /// </summary>
        public TVar SV => this["SV"];
    }
}

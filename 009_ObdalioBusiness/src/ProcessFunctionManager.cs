using Obdalio.Business.Config;
using Obdalio.Business.ProcessFunctions;

namespace Obdalio.Business
{
    /// <summary>
    /// 过程函数管理: the functional item's process functions in the order they were added; a reading runs
    /// through all of them, each taking the previous one's result.
    /// </summary>
    public class ProcessFunctionManager
    {
        private readonly List<IProcessFunction> _Functions = new List<IProcessFunction>();

        public ProcessFunctionManager()
        {
            configHelper = new ConfigHelper(this);
        }

        /// <summary>
        /// Raised when a function of this manager is enabled or disabled.
        /// </summary>
        public event OnProcessFunctionEnableChangedHandler OnFunctionEnableChanged;

        public ConfigHelper configHelper { get; }

        public void AddFunction(IProcessFunction function)
        {
            _Functions.Add(function);
            function.OnEnableChanged += (sender, enable) => OnFunctionEnableChanged?.Invoke(sender, enable);
        }

        /// <summary>
        /// Runs the functions in order and gives the last result; a disabled function passes its input on.
        /// </summary>
        public double ExecuteAll(double inputValue, ProcessFunctionOptionBase option = null)
        {
            double value = inputValue;
            foreach (var function in _Functions)
                value = function.Execute(value, option);
            return value;
        }

        /// <summary>
        /// Adds each function's target variable of type T with its result, for the functions whose target
        /// the caller updates (IsExternalUpdateTargetVar); the others write their target themselves.
        /// </summary>
        public void GetAvailableVars<T>(List<T> vars, List<double> values) where T : TVar
        {
            foreach (var function in _Functions)
            {
                if (function.IsExternalUpdateTargetVar && function.TargetVar is T var)
                {
                    vars.Add(var);
                    values.Add(function.Result);
                }
            }
        }

        /// <summary>
        /// The first function of type T; default when there is none.
        /// </summary>
        public T GetProcessFunction<T>() => _Functions.OfType<T>().FirstOrDefault();
    }
}

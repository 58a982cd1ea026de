/*
 * One measuring function of a channel: a range plus its process-variable and process-function
 * managers. Its range text, limits, digits and decimals are read straight from the range. The
 * stable and over-range flags raise their events only on a change, and the two Initialize methods
 * do nothing in the base class. Empty is a shared placeholder with no channel and an empty range.
 */
using Obdalio.Business.ProcessFunctions;

namespace Obdalio.Business
{
    public class BaseFunctionalItem : IFunctionalItem
    {
        /// <summary>
        /// Because this is one shared object, every channel that still has it selected also shares
        /// its managers.
        /// </summary>
        public static readonly BaseFunctionalItem Empty = new BaseFunctionalItem(null, TRange.Empty, new ProcessVariableManager(), new ProcessFunctionManager());

        public delegate void OnOverRangeStatusChangedHandler(BaseFunctionalItem ch, bool isOverRange);
        public event OnOverRangeStatusChangedHandler? OnOverRangeStatusChanged = null;
        public delegate void OnStableStatusChangedHandler(BaseFunctionalItem funcItem, bool stabled);
        public event OnStableStatusChangedHandler? OnStableStatusChanged = null;

        public virtual Guid Id { get; protected set; }
        public virtual int LogicalId { get; set; } = 0; // 逻辑编号(量程编号)
        public virtual TRange Range { get; protected set; }
        /// <summary>
        /// These read through Range on each access, so they follow a range that a subclass
        /// replaces.
        /// </summary>
        public string RangeText { get => Range.RangeText; }
        public string RangeTextWithoutUnit { get => Range.RangeTextWithoutUnit; }
        public double LRV { get => Range.LRV; }
        public double URV { get => Range.URV; }
        public int Digits { get => Range.Digits; }
        public int Decimals { get => Range.Decimals; }
        public ProcessVariableManager VarMgr { get; protected set; }
        public ProcessFunctionManager FuncMgr { get; protected set; }
        private bool _IsStabled = false;
        private bool _IsOverRange = false;
        public virtual bool IsStabled
        {
            get => _IsStabled;
            protected set
            {
                if (_IsStabled != value)
                {
                    _IsStabled = value;
                    TriggerOnStableStatusChangedEvent(value);
                }
            }
        }
        public virtual bool IsOverRange
        {
            get => _IsOverRange;
            protected set
            {
                if (_IsOverRange != value)
                {
                    _IsOverRange = value;
                    TriggerOnOverRangeStatusChangedEvent(value);
                }
            }
        }
        public virtual AlarmStatus AlarmStatus { get; protected set; }
        /// <summary>
        /// Null for the Empty placeholder.
        /// </summary>
        public IChannel? Channel { get; protected set; }

        protected BaseFunctionalItem(Guid id, IChannel? channel, TRange range, ProcessVariableManager varMgr, ProcessFunctionManager funcMgr)
        {
            Id = id;
            Range = range;
            VarMgr = varMgr;
            FuncMgr = funcMgr;
            Channel = channel;
        }
        protected BaseFunctionalItem(IChannel? channel, TRange range, ProcessVariableManager varMgr, ProcessFunctionManager funcMgr) : this(Guid.Empty, channel, range, varMgr, funcMgr) { }

        public virtual void InitializeProcessVariableManager()
        {
        }

        public virtual void InitializeProcessFunctionManager()
        {
        }

        protected void TriggerOnOverRangeStatusChangedEvent(bool isOverRange)
        {
            OnOverRangeStatusChanged?.Invoke(this, isOverRange);
        }

        protected void TriggerOnStableStatusChangedEvent(bool stabled)
        {
            OnStableStatusChanged?.Invoke(this, stabled);
        }
    }
}

/*
 * A module's channel that holds a list of functional items and one selected item, forwarding
 * Range, VarMgr and FuncMgr to the selection. The over-range and stable flags raise their events
 * only when the value actually changes. Items can be selected by index or by reference. Setting a
 * new list clamps the index, while selecting within the current list ignores indexes and items it
 * cannot find.
 */
using Obdalio.Business.Methods;
using Obdalio.Core;

namespace Obdalio.Business
{
    public class BaseChannel : IChannel
    {
        public delegate void OnOverRangeStatusChangedHandler(BaseChannel ch, bool isOverRange);
        public event OnOverRangeStatusChangedHandler? OnOverRangeStatusChanged = null;
        public delegate void OnStableStatusChangedHandler(BaseChannel ch, bool stabled);
        public event OnStableStatusChangedHandler? OnStableStatusChanged = null;

        public virtual Guid Id { get; protected set; }
        public virtual ChannelType ChannelType { get; protected set; }
        public virtual SignalCategory Signal { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual IModule Module { get; protected set; }
        public IFunctionalItem[] FunctionalItems { get; protected set; }
        public IFunctionalItem SelectedFunctionalItem { get; protected set; }
        public int SelectedFunctionalIndex { get; protected set; }

        /// <summary>
        /// These read the item selected at the time of access, so switching the selection switches
        /// the range and managers that callers see.
        /// </summary>
        public virtual TRange Range { get => SelectedFunctionalItem.Range; }
        public virtual ProcessVariableManager VarMgr { get => SelectedFunctionalItem.VarMgr; }
        public virtual ProcessFunctionManager FuncMgr { get => SelectedFunctionalItem.FuncMgr; }

        /// <summary>
        /// manages the conductible methods by position, the UI use this property to get status and trigger methods
        /// </summary>
        public virtual ExtendMethodManager MethodMgr { get => _ExtendMethodMgr; }

        private ExtendMethodManager _ExtendMethodMgr = new ExtendMethodManager();
        private bool _IsStabled = false;
        private bool _IsOverRange = false;
        public virtual bool IsStabled
        {
            get => _IsStabled;
            protected set
            {
                // Assigning the value it already holds raises nothing, so listeners see only
                // transitions.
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

        protected BaseChannel(Guid id, ChannelType chType, SignalCategory signal, string name, IModule module)
        {
            Id = id;
            ChannelType = chType;
            Signal = signal;
            Name = name;
            Module = module;
            // The channel starts with no items and the shared Empty placeholder, so the forwarding
            // properties have a target before SetFunctionalItems is called.
            FunctionalItems = new IFunctionalItem[0];
            SelectedFunctionalItem = BaseFunctionalItem.Empty;
        }
        protected BaseChannel(ChannelType chType, SignalCategory signal, string name, IModule module) : this(Guid.Empty, chType, signal, name, module) { }

        public virtual void SetFunctionalItems(IFunctionalItem[] items, IFunctionalItem selectedItem)
        {
            // Items are matched by reference. If the item is not in the array, nothing is stored,
            // not even the new array.
            int index = Array.FindIndex(items, item => item == selectedItem);
            if (index != -1)
            {
                SetFunctionalItems(items, index);
            }
        }

        public void SetFunctionalItems(IFunctionalItem[] items)
        {
            SetFunctionalItems(items, 0);
        }

        public virtual void SetFunctionalItems(IFunctionalItem[] items, int selectIndex)
        {
            // Out-of-range indexes are clamped: -2 becomes 0, and 7 with a three-item array
            // becomes 2.
            if (selectIndex < 0) selectIndex = 0;
            else if (selectIndex >= items.Length) selectIndex = items.Length - 1;

            SelectedFunctionalIndex = selectIndex;
            FunctionalItems = items;
            SelectedFunctionalItem = FunctionalItems[SelectedFunctionalIndex];
        }

        public virtual void SetFunctionalItem(IFunctionalItem item)
        {
            int i = 0;
            for (i = 0; i < FunctionalItems.Length; i++)
            {
                if (FunctionalItems[i] == item)
                {
                    break;
                }
            }

            // i equals Length when the loop found no match, so an unknown item leaves the
            // selection unchanged.
            if (i < FunctionalItems.Length) SetFunctionalItem(i);
        }

        public virtual void SetFunctionalItem(int selectIndex)
        {
            // Unlike SetFunctionalItems, an index outside the current list is ignored rather than
            // clamped.
            if (selectIndex >= 0 && selectIndex < FunctionalItems.Length)
            {
                SelectedFunctionalIndex = selectIndex;
                SelectedFunctionalItem = FunctionalItems[SelectedFunctionalIndex];
            }
        }

        public virtual void Reset()
        {
            // Both flags are cleared through their setters, so events fire only for the flags that
            // were set.
            IsOverRange = false;
            IsStabled = false;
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

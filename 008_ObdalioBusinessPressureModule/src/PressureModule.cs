/*
 * Models a pressure module with a single pressure channel and ties module and channel events to
 * sound prompts: online and offline prompts on status changes, an over-range alarm and a
 * stable-measurement prompt. The channel starts with one functional item over an empty range.
 * UnInitialize replaces the channel with a fresh one built the same way, keeping its auto-range
 * type.
 */
using Obdalio.Business.Pressure;
using Obdalio.Core;

namespace Obdalio.Business.PressureModule
{
    public class PressureModule : BaseModule
    {
        public Func<bool>? InitializeFunc
        {
            get => _InitializeFunc;
            set => _InitializeFunc = value;
        }

        public Func<bool>? UnInitializeFunc
        {
            get => _UnInitializeFunc;
            set => _UnInitializeFunc = value;
        }

        public PressureChannel Channel { get; protected set; }

        private Func<bool>? _InitializeFunc;

        private Func<bool>? _UnInitializeFunc;

        /// <summary>
        /// Shorthand for the full constructor with an empty model and serial number.
        /// </summary>
        public PressureModule(string name, bool isInnerModule, AutoRangeType autoRangeType = AutoRangeType.QuickGear) : this(name, string.Empty, string.Empty, isInnerModule, autoRangeType)
        {

        }

        public PressureModule(string name, string model, string sn, bool isInnerModule, AutoRangeType autoRangeType = AutoRangeType.QuickGear) : base(name, model, sn, ModuleCategory.PressureModule, isInnerModule)
        {
            _InitializeFunc = null;
            _UnInitializeFunc = null;
            // Id becomes "PM@" plus the name, for example "PM@P1" for a module named "P1".
            base.Id = $"PM@{name}";

            Channel = new PressureChannel(Guid.Empty, ChannelType.Pressure, $"{nameof(PressureChannel)}", this, autoRangeType);
            base.Channels = new PressureChannel[] { Channel };
            Channel.SetFunctionalItems(new IFunctionalItem[] { new PressureFunctionalItem(Guid.NewGuid(), Channel, TPressureRange.Empty) });

            base.OnMoudleStatusChanged += PressureModule_OnMoudleStatusChanged;
            Channel.OnOverRangeStatusChanged += Channel_OnOverRangeStatusChanged;
            Channel.OnStableStatusChanged += Channel_OnStableStatusChanged;
        }

        /// <summary>
        /// An online module plays the online prompt. When not online, only the Offline status plays
        /// the offline prompt, so other statuses stay silent; every prompt is skipped when Sounds
        /// is null.
        /// </summary>
        private void PressureModule_OnMoudleStatusChanged(object sender, ModuleStatus status)
        {
            if (IsOnline)
                Sounds?.OnlinePromptFunc();
            else if (status == ModuleStatus.Offline)
                Sounds?.OfflinePromptFunc();
        }

        private void Channel_OnOverRangeStatusChanged(BaseChannel ch, bool isOverRange)
        {
            if(isOverRange)
                Sounds?.StartOverRangeAlarmFunc();
            else
                Sounds?.StopOverRangeAlarmFunc();
        }

        private void Channel_OnStableStatusChanged(BaseChannel ch, bool stabled)
        {
            if (stabled)
                Sounds?.StartMeasurementStabledPromptFunc();
            else
                Sounds?.StopMeasurementStabledPromptFunc();
        }

        /// <summary>
        /// Always succeeds here; derived types can override it with device-specific initialization.
        /// </summary>
        public override bool Initialize()
        {
            return true;
        }

        public override bool UnInitialize()
        {
            Sounds?.StopOverRangeAlarmFunc();
            // The over-range alarm is stopped first, then a new channel replaces the old one.
            // Handlers are attached to the new channel only, and the module status handler is
            // removed and re-added, so it stays subscribed once.
            Channel = new PressureChannel(Guid.Empty, ChannelType.Pressure, $"{nameof(PressureChannel)}", this, Channel.AutoRangeType);
            base.Channels = new PressureChannel[] { Channel };
            Channel.SetFunctionalItems(new IFunctionalItem[] { new PressureFunctionalItem(Guid.NewGuid(), Channel, TPressureRange.Empty) });
            base.OnMoudleStatusChanged -= PressureModule_OnMoudleStatusChanged;
            base.OnMoudleStatusChanged += PressureModule_OnMoudleStatusChanged;
            Channel.OnOverRangeStatusChanged += Channel_OnOverRangeStatusChanged;
            Channel.OnStableStatusChanged += Channel_OnStableStatusChanged;
            return true;
        }
    }
}

using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.Common.Tests
{
    public class MessageModelTests
    {
        [Theory]
        [InlineData(SerializeType.Json)]
        [InlineData(SerializeType.MsgPack)]
        public void ModelTravelsThroughAnNngMessage(SerializeType type)
        {
            var setting = new NngAutoStepSettting();
            setting.AutoStepOption.StepMode = StepMode.Percent;
            setting.AutoStepOption.PType = PressureType.A;
            setting.AutoStepOption.RangeUpper = 700.5;
            setting.AutoStepPoints.Points = new List<NngAutoStepPoint> { new NngAutoStepPoint { PointValue = 10, IsEnable = true } };

            var bytes = new NngCommMsg(type, "APP_AutoStep_GetAutoStepSetting", Serialize.SerializeByType(type, setting)).ToBytes();
            var read = NngCommMsg.ToNngCommMessage(bytes).GetNngModel<NngAutoStepSettting>();

            Assert.Equal(StepMode.Percent, read.AutoStepOption.StepMode);
            Assert.Equal(PressureType.A, read.AutoStepOption.PType);
            Assert.Equal(700.5, read.AutoStepOption.RangeUpper);
            Assert.True(Assert.Single(read.AutoStepPoints.Points).IsEnable);
        }
    }
}

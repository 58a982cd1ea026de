namespace Obdalio.Business.XferFunction
{
    /// <summary>
    /// 传递函数的基类
    /// </summary>
    public abstract class TXferFunction
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="insideFunType">内部函数的类型</param>
        /// <param name="outsideFunType">外部函数的类型</param>
        public TXferFunction(XferFunType insideFunType, XferFunType outsideFunType)
        {
            // Inside is the curve within the range and outside is the curve beyond it. Passing the
            // same type twice gives one curve everywhere.
            _InsideFunType = insideFunType;
            _OutsideFunType = outsideFunType;
        }

        /// <summary>
        /// 正向传递虚函数（根据输入值得到输出值）
        /// </summary>
        /// <param name="input">输入值</param>
        /// <returns>输出值</returns>
        public abstract double GetNominalOutput(double input);

        /// <summary>
        /// 反向传递虚函数（根据输出值得到输入值）
        /// </summary>
        /// <param name="output">输出值</param>
        /// <returns>输入值</returns>
        public abstract double GetNominalInput(double output);

        /// <summary>
        /// 内部函数的类型
        /// </summary>
        protected XferFunType _InsideFunType;
        /// <summary>
        /// 内部函数的类型
        /// </summary>
        public XferFunType InsideFunType
        {
            // Both types are read on every evaluation, so a change takes effect on the next call.
            get { return _InsideFunType; }
            set { _InsideFunType = value; }
        }

        /// <summary>
        /// 外部函数的类型
        /// </summary>
        protected XferFunType _OutsideFunType;
        /// <summary>
        /// 外部函数的类型
        /// </summary>
        public XferFunType OutsideFunType
        {
            // Changing only one of the two types makes extrapolation follow a different curve from
            // the in-range mapping.
            get { return _OutsideFunType; }
            set { _OutsideFunType = value; }
        }
    }
}

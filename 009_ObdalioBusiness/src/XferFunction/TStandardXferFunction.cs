/*
 * Maps a value between an input range and an output range through a shaping curve, in both
 * directions. Each call normalizes the value against its own range, applies the curve to the
 * magnitude, scales by the other span and restores the sign, so values below the lower bound land
 * on the far side of the other lower bound. The inside curve applies within the range and the
 * outside curve beyond it; PowerN and AntiPowerN hold matching inverse curves so GetNominalInput
 * undoes GetNominalOutput.
 */
using System;
using Obdalio.DotNetEx;

namespace Obdalio.Business.XferFunction
{
    /// <summary>
    /// 标准传递函数
    /// </summary>
    public class TStandardXferFunction : TXferFunction
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="insideFunType">内部函数的类型</param>
        /// <param name="inputLrv">输入的量程下限</param>
        /// <param name="inputUrv">输入的量程上限</param>
        /// <param name="outputLrv">输出的量程下限</param>
        /// <param name="outputUrv">输出的量程上限</param>
        public TStandardXferFunction(XferFunType insideFunType, double inputLrv, double inputUrv, double outputLrv, double outputUrv)
            : this(insideFunType, insideFunType, inputLrv, inputUrv, outputLrv, outputUrv)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="insideFunType">内部函数的类型</param>
        /// <param name="outsideFunType">外部函数的类型</param>
        /// <param name="inputLrv">输入的量程下限</param>
        /// <param name="inputUrv">输入的量程上限</param>
        /// <param name="outputLrv">输出的量程下限</param>
        /// <param name="outputUrv">输出的量程上限</param>
        public TStandardXferFunction(XferFunType insideFunType, XferFunType outsideFunType, double inputLrv, double inputUrv, double outputLrv, double outputUrv)
            : base(insideFunType, outsideFunType)
        {
            // Bounds are stored as given with no check; NaN or equal bounds are only caught when a
            // conversion runs, and lower values greater than upper values are accepted.
            _InputLrv = inputLrv;
            _InputUrv = inputUrv;
            _OutputLrv = outputLrv;
            _OutputUrv = outputUrv;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="insideFunType">内部函数的类型</param>
        /// <param name="inRange">输入的量程</param>
        /// <param name="outRange">输出的量程</param>
        public TStandardXferFunction(XferFunType insideFunType, TRange inRange, TRange outRange)
            : this(insideFunType, insideFunType, inRange, outRange)
        { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="insideFunType">内部函数的类型</param>
        /// <param name="outsideFunType">外部函数的类型</param>
        /// <param name="inRange">输入的量程</param>
        /// <param name="outRange">输出的量程</param>
        public TStandardXferFunction(XferFunType insideFunType, XferFunType outsideFunType, TRange inRange, TRange outRange)
            : this(insideFunType, outsideFunType, inRange.LRV, inRange.URV, outRange.LRV, outRange.URV)
        { }

        private double _InputLrv;
        /// <summary>
        /// 输入的量程下限
        /// </summary>
        public double InputLrv
        {
            get { return _InputLrv; }
            set { _InputLrv = value; }
        }

        private double _InputUrv;
        /// <summary>
        /// 输入的量程上限
        /// </summary>
        public double InputUrv
        {
            get { return _InputUrv; }
            set { _InputUrv = value; }
        }

        private double _OutputLrv;
        /// <summary>
        /// 输出的量程下限
        /// </summary>
        public double OutputLrv
        {
            get { return _OutputLrv; }
            set { _OutputLrv = value; }
        }

        private double _OutputUrv;
        /// <summary>
        /// 输出的量程上限
        /// </summary>
        public double OutputUrv
        {
            get { return _OutputUrv; }
            set { _OutputUrv = value; }
        }

        /// <summary>
        /// 正向传递静态函数（根据输入值得到输出值）
        /// </summary>
        /// <param name="input">输入值</param>
        /// <returns>输出值</returns>
        public override double GetNominalOutput(double input)
        {
            if (double.IsNaN(input)) return double.NaN;
            // Any NaN bound makes every conversion return NaN.
            if (!((!double.IsNaN(_InputLrv)) && (!double.IsNaN(_InputUrv)) && (!double.IsNaN(_OutputLrv)) && (!double.IsNaN(_OutputUrv)))) return double.NaN;
            // Equal bounds per XMath.IsEqual would give a zero span to divide by, so NaN is
            // returned instead.
            if (XMath.IsEqual(_InputLrv, _InputUrv) || XMath.IsEqual(_OutputLrv, _OutputUrv)) return double.NaN;

            double deltaIn = _InputUrv - _InputLrv;
            double deltaOut = _OutputUrv - _OutputLrv;

            XferFunType functionType = _InsideFunType;
            // Inputs outside the input range, whichever bound is larger, switch to the outside
            // curve.
            if (XMath.IsLess(input, Math.Min(_InputLrv, _InputUrv)) || XMath.IsGreater(input, Math.Max(_InputLrv, _InputUrv)))
            {
                functionType = _OutsideFunType;
            }

            // Example with a Square curve, input 0..10 and output 4..20: input 5 gives x = 0.5, d1
            // = 0.25, d2 = 4, result 8. Input -1 with Linear inside and outside curves gives x =
            // -0.1, d2 = 1.6, result 2.4, below the output lower value.
            double d1 = PowerN((input - _InputLrv) / deltaIn, functionType);
            double d2 = d1 * deltaOut;
            return _OutputLrv + (((input - _InputLrv) / deltaIn < 0) ? (-d2) : d2);
        }

        /// <summary>
        /// 反向传递静态函数（根据输出值得到输入值）
        /// </summary>
        /// <param name="output">输出值</param>
        /// <returns>输入值</returns>
        public override double GetNominalInput(double output)
        {
            if (double.IsNaN(output)) return double.NaN;
            if (!((!double.IsNaN(_InputLrv)) && (!double.IsNaN(_InputUrv)) && (!double.IsNaN(_OutputLrv)) && (!double.IsNaN(_OutputUrv)))) return double.NaN;
            if (XMath.IsEqual(_InputLrv, _InputUrv) || XMath.IsEqual(_OutputLrv, _OutputUrv)) return double.NaN;

            double deltaIn = _InputUrv - _InputLrv;
            double deltaOut = _OutputUrv - _OutputLrv;

            XferFunType functionType = _InsideFunType;
            // As in GetNominalOutput, the outside curve is chosen when the output lies beyond
            // either output bound.
            if (XMath.IsLess(output, Math.Min(_OutputLrv, _OutputUrv)) || XMath.IsGreater(output, Math.Max(_OutputLrv, _OutputUrv)))
            {
                functionType = _OutsideFunType;
            }

            // Reverses the example above: output 8 gives x = (8 - 4) / 16 = 0.25, the Square
            // inverse gives 0.5, and times the input span 10 that returns 5.
            double d1 = AntiPowerN((output - _OutputLrv) / deltaOut, functionType);
            double d2 = d1 * deltaIn;
            return _InputLrv + (((output - _OutputLrv) / deltaOut < 0) ? (-d2) : d2);
        }

        /// <summary>
        /// Each curve works on the magnitude of x and returns a non-negative value; callers apply
        /// the sign. Unknown types fall back to linear.
        /// </summary>
        private static double PowerN(double x, XferFunType funcType)
        {
            switch (funcType)
            {
                case XferFunType.Linear: return Math.Abs(x);
                case XferFunType.Square: return x * x;
                case XferFunType.SquareRoot: return Math.Sqrt(Math.Abs(x));
                case XferFunType.Pow3SquareRoot: return Math.Pow(Math.Abs(x), 1.5);
                case XferFunType.Pow5SquareRoot: return Math.Pow(Math.Abs(x), 2.5);
                default: return Math.Abs(x);
            }
        }

        /// <summary>
        /// Each case inverts the matching PowerN case: square and square root swap, and the
        /// exponents 1.5 and 2.5 become 2/3 and 0.4.
        /// </summary>
        private static double AntiPowerN(double x, XferFunType funcType)
        {
            switch (funcType)
            {
                case XferFunType.Linear: return Math.Abs(x);
                case XferFunType.Square: return Math.Sqrt(Math.Abs(x));
                case XferFunType.SquareRoot: return x * x;
                case XferFunType.Pow3SquareRoot: return Math.Pow(Math.Abs(x), 2.0 / 3.0);
                case XferFunType.Pow5SquareRoot: return Math.Pow(Math.Abs(x), 0.4);
                default: return Math.Abs(x);
            }
        }
    }
}

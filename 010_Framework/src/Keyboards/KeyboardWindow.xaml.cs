using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using MaterialDesignThemesBase;
using Obdalio.Core;

namespace Framework
{
    /// <summary>
    /// The entry window behind the keyboards: a value (or a lower and an upper value), checked by the keyboard
    /// when OK is pressed; a failed check shows its error and keeps the window open.
    /// </summary>
    public partial class KeyboardWindow : Window
    {
        public KeyboardWindow(object title, string value, string tip)
        {
            InitializeComponent();
            Owner = WindowBase.ActiveWindow;
            Title = title?.ToString();
            tbRange.Text = tip;
            tbValue.Text = value;
            pbValue.Password = value;
            btnOk.Content = LanguageHelper.LanguageResource["LAN_OK"];
            btnCancel.Content = LanguageHelper.LanguageResource["LAN_Cancel"];
        }

        public int MaxLength
        {
            get => tbValue.MaxLength;
            set => tbValue.MaxLength = tbUpper.MaxLength = pbValue.MaxLength = value;
        }

        protected string InputText => pbValue.Visibility == Visibility.Visible ? pbValue.Password : tbValue.Text.Trim();

        protected string UpperText => tbUpper.Text.Trim();

        protected void ShowPassword() => (tbValue.Visibility, pbValue.Visibility) = (Visibility.Collapsed, Visibility.Visible);

        protected void ShowUpper(string upper) => (tbUpper.Text, tbUpper.Visibility) = (upper, Visibility.Visible);

        protected static string InputError => LanguageHelper.LanguageResource["LAN_InputError"];

        /// <summary>Checks the input and keeps the result; returns the error to show, or null.</summary>
        protected virtual string Accept() => null;

        protected static bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string error = Accept();
            if (error == null)
                DialogResult = true;
            else
                tbError.Text = error;
        }
    }

    /// <summary>A range with its unit symbol, as a range keyboard edits it.</summary>
    public class KeyboardUnitRange : ObservableObject
    {
        private string _UnitRangDesc;

        public double Lower { get; set; }
        public double Upper { get; set; }
        public string Symbol { get; set; }

        public string UnitRangDesc
        {
            get => _UnitRangDesc;
            private set => SetProperty(ref _UnitRangDesc, value);
        }

        public void RefreshDesc() => UnitRangDesc = $"{Lower} ~ {Upper} {Symbol}";
    }

    /// <summary>
    /// Number entry. With a ValueRangeType the value must lie in it (digit >= 0 rounds the result to that many
    /// decimals); with a KeyboardUnitRange a lower and an upper value are entered; otherwise the text is
    /// checked character by character (and against checkValues when asked, as for passwords).
    /// </summary>
    public class DigitalKeyboard : KeyboardWindow
    {
        private readonly ValueRangeType _Range;
        private readonly KeyboardUnitRange _UnitRange;
        private readonly int _Digit = -1;
        private readonly bool _AllowNegative;
        private readonly bool _AllowDecimal = true;
        private readonly bool _AllowEmpty;
        private readonly bool _IsCheckRange;
        private readonly List<string> _CheckValues;
        private readonly string _ErrorTip;

        public string ReturnValue { get; private set; }
        public KeyboardUnitRange RangeUnitKeyBoardReturnValue { get; private set; }

        public DigitalKeyboard(string title, ValueRangeType range, string value, int digit = -1)
            : base(title, value, range?.ToString())
        {
            _Range = range;
            _Digit = digit;
        }

        public DigitalKeyboard(object title, string value, int maxLength = 0, bool allowNegative = false, bool isPassword = false,
            bool allowDecimal = true, bool allowEmpty = false, List<string> checkValues = null, bool isCheckValue = false, string errorTip = null)
            : base(title, value, null)
        {
            MaxLength = maxLength;
            _AllowNegative = allowNegative;
            _AllowDecimal = allowDecimal;
            _AllowEmpty = allowEmpty;
            _CheckValues = isCheckValue ? checkValues ?? new List<string>() : null;
            _ErrorTip = errorTip;
            if (isPassword) ShowPassword();
        }

        public DigitalKeyboard(string title, KeyboardUnitRange unitRange, ValueRangeType range, int digit, bool allowNegative, bool isCheckRange)
            : base(title, unitRange?.Lower.ToString(), range?.ToString())
        {
            _UnitRange = unitRange ?? new KeyboardUnitRange();
            _Range = range;
            _Digit = digit;
            _AllowNegative = allowNegative;
            _IsCheckRange = isCheckRange && range != null;
            ShowUpper(_UnitRange.Upper.ToString());
        }

        protected override string Accept()
        {
            string text = InputText;
            if (_UnitRange != null)
            {
                if (!TryParse(text, out double lower) || !TryParse(UpperText, out double upper) || lower >= upper
                    || (!_AllowNegative && lower < 0)
                    || (_IsCheckRange && (!_Range.IsInRange(lower) || !_Range.IsInRange(upper))))
                    return InputError;
                RangeUnitKeyBoardReturnValue = new KeyboardUnitRange { Lower = Round(lower), Upper = Round(upper), Symbol = _UnitRange.Symbol };
                return null;
            }
            if (_Range != null)
            {
                if (!TryParse(text, out double value) || !_Range.IsInRange(value))
                    return InputError;
                ReturnValue = _Digit >= 0 ? value.ToString("F" + _Digit) : text;
                return null;
            }
            if (text.Length == 0 && !_AllowEmpty)
                return InputError;
            if (_CheckValues != null)
            {
                if (!_CheckValues.Contains(text))
                    return _ErrorTip ?? InputError;
            }
            else if (!text.Select((c, i) => char.IsDigit(c) || (c == '.' && _AllowDecimal) || (c == '-' && _AllowNegative && i == 0)).All(ok => ok))
                return InputError;
            ReturnValue = text;
            return null;
        }

        private double Round(double value) => _Digit >= 0 ? System.Math.Round(value, _Digit) : value;
    }

    /// <summary>The set-point entry: a number in the target's range (or the zero it allows).</summary>
    public class SetpointKeyboard : DigitalKeyboard
    {
        public SetpointKeyboard(string title, ValueRangeType range, string value)
            : base(title, range, value)
        {
        }
    }

    /// <summary>Entry of a range (lower and upper) in the unit it is given; the unit stays as it is.</summary>
    public class RangeUnitKeyboard : DigitalKeyboard
    {
        public int UnitId { get; }
        public string UnitText { get; }
        public PressureType PType { get; }

        public RangeUnitKeyboard(string title, KeyboardUnitRange range, int unitId, string symbol, bool allowNegative, int digit, PressureType pType)
            : base(title, range, null, digit, allowNegative, false)
        {
            UnitId = unitId;
            UnitText = symbol;
            PType = pType;
        }
    }

    /// <summary>
    /// Text entry; keyboardType is a MaterialDesignThemesBase.KeyboardType (OnlyEnglish takes ASCII only,
    /// Password hides the text as isPassword does).
    /// </summary>
    public class AlphabetKeyBoard : KeyboardWindow
    {
        private readonly KeyboardType _Type;
        private readonly bool _AllowEmpty;
        private readonly bool _AllowSpace;
        private readonly bool _ToUpper;

        public string Result { get; private set; }

        public AlphabetKeyBoard(string title, string value, int keyboardType, bool isPassword, bool allowEmpty, bool allowSpace, bool toUpper)
            : base(title, value, null)
        {
            _Type = (KeyboardType)keyboardType;
            _AllowEmpty = allowEmpty;
            _AllowSpace = allowSpace;
            _ToUpper = toUpper;
            if (isPassword || _Type == KeyboardType.Password) ShowPassword();
        }

        protected override string Accept()
        {
            string text = InputText;
            if ((text.Length == 0 && !_AllowEmpty) || (!_AllowSpace && text.Contains(' ')) || (_Type == KeyboardType.OnlyEnglish && text.Any(c => c > 127)))
                return InputError;
            Result = _ToUpper ? text.ToUpperInvariant() : text;
            return null;
        }
    }
}

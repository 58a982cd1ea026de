/*
 * Holds the bindable state for one module's automatic calibration points: a list of
 * MultipointCalInfo entries plus three range labels, a unit, an ID and a module type. Every
 * property setter goes through SetProperty, which raises change notification only when the value
 * differs. ModuleIndex and IsMultiRange are plain public fields, so writes to them notify nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;
using System.Collections.ObjectModel;
namespace IXVOTRA.UI.ViewModels;
public class AutoCalibrationPointsInfo:ObservableObject
{
    /// <summary>
    /// Starts as an empty collection rather than null, so bindings and loops work before anything
    /// is assigned. Swapping the whole collection raises PropertyChanged, while adds and removes
    /// are reported only through the collection's own change events.
    /// </summary>
    private ObservableCollection<MultipointCalInfo> _MultipointCalInfos = new ObservableCollection<MultipointCalInfo>() ;
    public ObservableCollection<MultipointCalInfo> MultipointCalInfos 
    {
        get { return _MultipointCalInfos; }
        set { SetProperty(ref _MultipointCalInfos, value); }
    }
    private string _RangeText;
    public string RangeText
    {
        get { return _RangeText; }
        set { SetProperty(ref _RangeText, value); }
    }
    private string _RangeText1;
    public string  RangeText1
    {
        get { return _RangeText1; }
        set { SetProperty( ref _RangeText1, value); }
    }
    private string _RangeText2;
    public string RangeText2
    {
        get { return _RangeText2; }
        set { SetProperty(ref _RangeText2, value); }
    }
    public int ModuleIndex = 0;
    public bool IsMultiRange = false;
    private string _Unit;      
    public string Unit
    {
        get { return _Unit; }
        set { SetProperty(ref _Unit, value); }
    }
    /// <summary>
    /// ID starts as an empty string, while the other string properties start as null.
    /// </summary>
    private string  _ID = "" ;
    public string ID
    {
        get { return _ID; }
        set { SetProperty(ref _ID, value); }
    }
    private BoardPMType _CalModuleType;
    public BoardPMType CalModuleType
    {
        get { return _CalModuleType; }
        set { SetProperty(ref _CalModuleType, value); }
    }


}

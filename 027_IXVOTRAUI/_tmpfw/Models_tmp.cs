using CommunityToolkit.Mvvm.ComponentModel;
namespace IXVOTRA.UI {
public class PressureSwitchAccuracyModel : ObservableObject { }
public class PressureSwitchRunInfo : ObservableObject { }
public class PressureSwitchResultData : ObservableObject { }
public class PressureSwitchTestData : ObservableObject { }
public class PressureSwitchSaveInfo : ObservableObject { }
public class PressureSwitchCustomAccuracy : ObservableObject { }
public class PressureSwitchConstant : ObservableObject { }
public static class AppInitializer { }
}

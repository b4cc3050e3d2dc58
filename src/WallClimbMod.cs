using MelonLoader;

[assembly: MelonInfo(typeof(WallClimb.WallClimbMod), "WallClimb", "1.0.0", "WallClimb")]

namespace WallClimb;

/// <summary>
/// Entry point that the loader creates from the assembly's MelonInfo. It registers the settings
/// before anything can read them.
/// </summary>
public class WallClimbMod : MelonMod {
    public override void OnInitializeMelon() {
        Cfg.Register();
    }
}

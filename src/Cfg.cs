/*
 * Registers every setting of the mod as a MelonLoader preference and keeps the defaults in one
 * place. Register creates the category and entries from the Def constants, then compares a stored
 * schema number with the Schema constant. On a mismatch it overwrites every entry with its default
 * and stores the new number, then logs the effective values. The public entry fields are static
 * and shared. They stay null until Register runs, so it must be called before any other code reads
 * them. SpeedForApex turns the configured jump height into a launch speed and also depends on
 * Register having run.
 */
using MelonLoader;
using UnityEngine;

namespace WallClimb;

public static class Cfg {
    /// <summary>
    /// The same string serves as the category's identifier and as its display name in Register.
    /// </summary>
    public const string Category = "WallClimb";

    // схема настроек: при смене дефолтов поднимать и перезаписывать значения,
    // иначе игра молча оставляет старые настройки из прошлой версии
    private const int Schema = 18;

    /// <summary>
    /// Each default is used twice: once as the entry's initial value in Register and once in the
    /// schema reset branch. Changing a constant here updates both paths. HitBackFaces has no
    /// constant and uses a literal true in both places, so those two must be kept in step by hand.
    /// </summary>
    private const bool DefEnabled = true;
    private const float DefGrabUpRange = 0.1f;
    private const float DefGrabDownRange = 0.1f;
    private const bool DefGrabWithGrip = true;
    private const bool DefGrabWithTrigger = false;
    private const bool DefShowIndicator = true;
    private const bool DefKeepComponent = true;
    private const bool DefAutoMark = true;
    private const float DefAutoMarkRadius = 2.5f;
    private const bool DefUseClosestPoint = true;
    private const bool DefRequireClearance = false;
    private const float DefBreakDistance = 1.0f;
    private const bool DefAllowCeiling = true;
    private const bool DefAllowFloor = true;
    private const float DefTopSurfaceMinHeight = 0.5f;
    private const float DefMinWallSize = 0.1f;
    private const bool DefHoldManyHands = true;
    private const float DefCeilingProbeUp = 3.0f; // skycraper: 5 из 6 офисных ног не видят плиту вверх
    private const float DefCeilingMinSpan = 0.35f; // боль: 0.5 срезал мостовые плиты между стволами
    private const bool DefUseClimbableMarker = false;
    private const bool DefWallJumpEnabled = true;
    private const float DefWallJumpApex = 0.7f;
    private const float DefWallJumpAway = 2.6f;
    private const float DefMaxUpness = 0.55f; // меньше верхняя граница: стены не только строго вертикальные
    private const bool DefRequireStatic = false;
    private const float DefMinWallHeight = 0.25f;
    private const bool DefAddKinematicRigidbody = true;
    private const bool DefAutoApplyLayer = false;
    private const bool DefDisableHandCollision = false;
    private const float DefMaxHangTime = 30f; // страховка: кнопки иногда залипают и хват висит вечно
    private const float DefStuckReleaseDistance = 1.5f; // урок School: при рывке рука уходит очень далеко
    private const bool DefVerbose = true;
    private const bool DefStrictFilters = false;
    private const bool DefAllowDynamicBodies = false;
    private const bool DefEnableTelekinesis = false;
    private const bool DefAllowOverlapGrab = false; // урок School: хват за воздух перед стеной - мод хватал не только стены
    private const float DefGrabMaxDistance = 0.10f; // офис: самые ближние размечаемые из пола ~1.1м
    private const float DefGrabRadius = 0.10f; // урок HV: RaySphere Backward уезжал далеко
    private const string DefTerrainLayer = "Terrain"; // здесь только подсказка для лога
    private const bool DefSkipGameLayers = true;
    private const bool DefIncludeTriggers = false;
    private const bool DefSkipForeignWeapons = true; // урок Cosmos: чужое оружие тоже оказывалось на слое стен
    private const string DefForeignPrefixes = "Mahito";

    /// <summary>
    /// Null until Register calls MelonPreferences.CreateCategory, like every entry field below.
    /// </summary>
    public static MelonPreferences_Category Prefs;

    public static MelonPreferences_Entry<bool> Enabled;
    public static MelonPreferences_Entry<float> GrabRadius;
    public static MelonPreferences_Entry<float> GrabUpRange;
    public static MelonPreferences_Entry<float> GrabDownRange;
    public static MelonPreferences_Entry<bool> GrabWithGrip;
    public static MelonPreferences_Entry<bool> GrabWithTrigger;
    public static MelonPreferences_Entry<bool> ShowIndicator;
    public static MelonPreferences_Entry<bool> KeepComponent;
    public static MelonPreferences_Entry<bool> UseClimbableMarker;
    public static MelonPreferences_Entry<bool> AddKinematicRigidbody;
    public static MelonPreferences_Entry<bool> AutoMark;
    public static MelonPreferences_Entry<float> AutoMarkRadius;
    public static MelonPreferences_Entry<bool> UseClosestPoint;
    public static MelonPreferences_Entry<bool> RequireClearance;
    public static MelonPreferences_Entry<float> BreakDistance;
    public static MelonPreferences_Entry<bool> AllowCeiling;
    public static MelonPreferences_Entry<bool> AllowFloor;
    public static MelonPreferences_Entry<float> TopSurfaceMinHeight;
    public static MelonPreferences_Entry<float> MinWallSize;
    public static MelonPreferences_Entry<bool> HoldManyHands;
    public static MelonPreferences_Entry<float> CeilingProbeUp;
    public static MelonPreferences_Entry<float> GrabMaxDistance;
    public static MelonPreferences_Entry<float> CeilingMinSpan;
    public static MelonPreferences_Entry<bool> WallJumpEnabled;
    public static MelonPreferences_Entry<float> WallJumpApex;
    public static MelonPreferences_Entry<float> WallJumpAway;
    public static MelonPreferences_Entry<float> MaxUpness;
    public static MelonPreferences_Entry<bool> RequireStatic;
    public static MelonPreferences_Entry<float> MinWallHeight;
    public static MelonPreferences_Entry<bool> AutoApplyLayer;
    public static MelonPreferences_Entry<bool> DisableHandCollision;
    public static MelonPreferences_Entry<float> MaxHangTime;
    public static MelonPreferences_Entry<float> StuckReleaseDistance;
    public static MelonPreferences_Entry<bool> Verbose;
    public static MelonPreferences_Entry<bool> StrictFilters;
    public static MelonPreferences_Entry<bool> AllowDynamicBodies;
    public static MelonPreferences_Entry<bool> EnableTelekinesis;
    public static MelonPreferences_Entry<bool> AllowOverlapGrab;
    public static MelonPreferences_Entry<bool> IncludeTriggers;
    public static MelonPreferences_Entry<string> TerrainLayer;
    public static MelonPreferences_Entry<bool> SkipGameLayers;
    public static MelonPreferences_Entry<bool> HitBackFaces;
    public static MelonPreferences_Entry<bool> SkipForeignWeapons;
    public static MelonPreferences_Entry<string> ForeignPrefixes;

    /// <summary>
    /// Must run once, before any entry is read. SpeedForApex is safe to call at its end because
    /// WallJumpApex is created earlier in this method.
    /// </summary>
    public static void Register() {
        // If the category already exists in the saved preferences, its stored entries are read
        // back. Otherwise each CreateEntry below starts from the default it is given.
        Prefs = MelonPreferences.CreateCategory(Category, Category);
        // Declared with default 0 and never exposed as a field. On a first start nothing is
        // stored, so it reads 0, which differs from Schema. The reset branch then runs once and
        // logs "0 -> 18" while writing values equal to the defaults anyway.
        var schema = Prefs.CreateEntry("CfgSchema", 0, "схема настроек");
        Enabled = Prefs.CreateEntry("Enabled", DefEnabled, "Мод включён");
        // Each entry takes its stored value if one exists, otherwise the Def constant. The Russian
        // third argument is the description shown to the user.
        GrabRadius = Prefs.CreateEntry("GrabRadius", DefGrabRadius, "Радиус поиска стены рукой, м");
        GrabUpRange = Prefs.CreateEntry("GrabUpRange", DefGrabUpRange, "Насколько вверх ищем от кисти, м");
        GrabDownRange = Prefs.CreateEntry("GrabDownRange", DefGrabDownRange, "Насколько вниз ищем от кисти, м");
        GrabWithGrip = Prefs.CreateEntry("GrabWithGrip", DefGrabWithGrip, "Хватать стену за Grip");
        GrabWithTrigger = Prefs.CreateEntry("GrabWithTrigger", DefGrabWithTrigger, "Хватать стену за триггер");
        ShowIndicator = Prefs.CreateEntry("ShowIndicator", DefShowIndicator, "Показывать игровую точку захвата");
        KeepComponent = Prefs.CreateEntry("KeepComponent", DefKeepComponent, "Оставлять компоненты на стене после отпускания (иначе пропадают точки захвата)");
        UseClimbableMarker = Prefs.CreateEntry("UseClimbableMarker", DefUseClimbableMarker, "Вешать HVRClimbable (в игре их 0, обычно не нужно)");
        AddKinematicRigidbody = Prefs.CreateEntry("AddKinematicRigidbody", DefAddKinematicRigidbody, "Добавить кинематический Rigidbody на стену (иначе сустав без тела и NPC ломаются)");
        AutoApplyLayer = Prefs.CreateEntry("AutoApplyLayer", DefAutoApplyLayer, "Разрешить игре менять слой геометрии (небезопасно для NPC)");
        DisableHandCollision = Prefs.CreateEntry("DisableHandCollision", DefDisableHandCollision, "Выключать коллайдер руки на время хвата (рука проходит сквозь стену)");
        MaxHangTime = Prefs.CreateEntry("MaxHangTime", DefMaxHangTime, "Сколько максимум висеть на стене, с (страховка от застревания)");
        StuckReleaseDistance = Prefs.CreateEntry("StuckReleaseDistance", DefStuckReleaseDistance, "Отпустить, если рука дальше точки хвата, м");
        AutoMark = Prefs.CreateEntry("AutoMark", DefAutoMark, "Заранее помечать стены рядом, чтобы были точки захвата");
        AutoMarkRadius = Prefs.CreateEntry("AutoMarkRadius", DefAutoMarkRadius, "Радиск автоматической разметки стен, м");
        UseClosestPoint = Prefs.CreateEntry("UseClosestPoint", DefUseClosestPoint, "Цеплять за ближайшую точку коллайдера (иначе рука уходит в стену)");
        RequireClearance = Prefs.CreateEntry("RequireClearance", DefRequireClearance, "Не хватать, если перед хватом что-то мешает");
        // The description defines 0 as "never breaks". Any code reading this value has to treat
        // zero as a switch, not as a distance.
        BreakDistance = Prefs.CreateEntry("BreakDistance", DefBreakDistance, "На каком расстоянии хват рвётся сам, м (0 = не рвётся)");
        AllowCeiling = Prefs.CreateEntry("AllowCeiling", DefAllowCeiling, "Цепляться за потолок");
        AllowFloor = Prefs.CreateEntry("AllowFloor", DefAllowFloor, "Цепляться за верх плиты (берётся только если он выше ног)");
        TopSurfaceMinHeight = Prefs.CreateEntry("TopSurfaceMinHeight", DefTopSurfaceMinHeight, "Насколько верх плиты должен быть выше шара, м");
        MinWallSize = Prefs.CreateEntry("MinWallSize", DefMinWallSize, "Мин. толщина коллайдера, м: вырезает ступеньки и перекладины лестниц");
        HoldManyHands = Prefs.CreateEntry("HoldManyHands", DefHoldManyHands, "Две руки на одной поверхности (иначе на потолке не схватить обеими)");
        CeilingProbeUp = Prefs.CreateEntry("CeilingProbeUp", DefCeilingProbeUp, "Насколько вверх искать потолок при разметке, м");
        GrabMaxDistance = Prefs.CreateEntry("GrabMaxDistance", DefGrabMaxDistance, "Предел дистанции захвата, м (на офисе стены начинаются с 1 м)");
        CeilingMinSpan = Prefs.CreateEntry("CeilingMinSpan", DefCeilingMinSpan, "Мин. размах потолка по горизонтали, м");
        WallJumpEnabled = Prefs.CreateEntry("WallJumpEnabled", DefWallJumpEnabled, "Прыжок со стены кнопкой A");
        WallJumpApex = Prefs.CreateEntry("WallJumpApex", DefWallJumpApex, "Высота прыжка со стены, м");
        WallJumpAway = Prefs.CreateEntry("WallJumpAway", DefWallJumpAway, "Толчок от стены, м/с");
        // Per its description this is compared against the absolute vertical component of a
        // surface normal. A larger value therefore lets more tilted surfaces count as walls.
        MaxUpness = Prefs.CreateEntry("MaxUpness", DefMaxUpness, "Стена, если |n.y| меньше этого");
        RequireStatic = Prefs.CreateEntry("RequireStatic", DefRequireStatic, "Только статичная геометрия");
        MinWallHeight = Prefs.CreateEntry("MinWallHeight", DefMinWallHeight, "Мин. высота коллайдера, м");
        Verbose = Prefs.CreateEntry("Verbose", DefVerbose, "Подробный лог");
        StrictFilters = Prefs.CreateEntry("StrictFilters", DefStrictFilters, "Жёсткие фильтры размера (для незнакомых карт лучше false)");
        AllowDynamicBodies = Prefs.CreateEntry("AllowDynamicBodies", DefAllowDynamicBodies, "Цепляться за подвижные предметы (они ломаются, лучше false)");
        EnableTelekinesis = Prefs.CreateEntry("EnableTelekinesis", DefEnableTelekinesis, "Разрешить телекинез на помеченной геометрии (лучше false)");
        AllowOverlapGrab = Prefs.CreateEntry("AllowOverlapGrab", DefAllowOverlapGrab, "Запасной поиск сферой (даёт хват за воздух перед стеной)");
        IncludeTriggers = Prefs.CreateEntry("IncludeTriggers", DefIncludeTriggers, "Считать триггеры поверхностями (на части карт стены сделаны триггерами)");
        TerrainLayer = Prefs.CreateEntry("TerrainLayer", DefTerrainLayer, "Слой геометрии уровня (для подсказки в логе)");
        SkipGameLayers = Prefs.CreateEntry("SkipGameLayers", DefSkipGameLayers, "Пропускать слои игровых сущностей (PlayerBody, PlayerHead, Hand, Cosmetic)");
        // The default is a literal here rather than a Def constant; the reset below repeats the
        // same literal.
        HitBackFaces = Prefs.CreateEntry("HitBackFaces", true, "Искать обратные грани: без этого внутренние стены помещения невидимы изнутри");
        SkipForeignWeapons = Prefs.CreateEntry("SkipForeignWeapons", DefSkipForeignWeapons, "Не хватать оружие других модов (ArmWeaponMod и т.п.)");
        // The description asks for a comma-separated list of name prefixes. The default holds a
        // single prefix, so no separator is present.
        ForeignPrefixes = Prefs.CreateEntry("ForeignPrefixes", DefForeignPrefixes, "Префиксы имён чужих оружей через запятую");

        // при смене схемы - сброс к дефолтам кода (пользователь просил не подкручивать вручную)
        if (schema.Value != Schema) {
            // Captured before schema.Value is overwritten at the end of the branch, so the log can
            // report the old and new numbers.
            int was = schema.Value;
            // The reset writes every entry created above, so the schema bump fully replaces any
            // values the user tuned by hand. A new entry added to the class also needs a line
            // here, or it keeps its stale stored value across schema changes.
            Enabled.Value = DefEnabled;
            GrabRadius.Value = DefGrabRadius;
            GrabUpRange.Value = DefGrabUpRange;
            GrabDownRange.Value = DefGrabDownRange;
            GrabWithGrip.Value = DefGrabWithGrip;
            GrabWithTrigger.Value = DefGrabWithTrigger;
            ShowIndicator.Value = DefShowIndicator;
            KeepComponent.Value = DefKeepComponent;
            UseClimbableMarker.Value = DefUseClimbableMarker;
            AddKinematicRigidbody.Value = DefAddKinematicRigidbody;
            AutoMark.Value = DefAutoMark;
            AutoMarkRadius.Value = DefAutoMarkRadius;
            UseClosestPoint.Value = DefUseClosestPoint;
            RequireClearance.Value = DefRequireClearance;
            BreakDistance.Value = DefBreakDistance;
            AllowCeiling.Value = DefAllowCeiling;
            AllowFloor.Value = DefAllowFloor;
            TopSurfaceMinHeight.Value = DefTopSurfaceMinHeight;
            MinWallSize.Value = DefMinWallSize;
            HoldManyHands.Value = DefHoldManyHands;
            CeilingProbeUp.Value = DefCeilingProbeUp;
            GrabMaxDistance.Value = DefGrabMaxDistance;
            CeilingMinSpan.Value = DefCeilingMinSpan;
            AutoApplyLayer.Value = DefAutoApplyLayer;
            DisableHandCollision.Value = DefDisableHandCollision;
            MaxHangTime.Value = DefMaxHangTime;
            StuckReleaseDistance.Value = DefStuckReleaseDistance;
            WallJumpEnabled.Value = DefWallJumpEnabled;
            WallJumpApex.Value = DefWallJumpApex;
            WallJumpAway.Value = DefWallJumpAway;
            MaxUpness.Value = DefMaxUpness;
            RequireStatic.Value = DefRequireStatic;
            MinWallHeight.Value = DefMinWallHeight;
            Verbose.Value = DefVerbose;
            StrictFilters.Value = DefStrictFilters;
            AllowDynamicBodies.Value = DefAllowDynamicBodies;
            EnableTelekinesis.Value = DefEnableTelekinesis;
            AllowOverlapGrab.Value = DefAllowOverlapGrab;
            IncludeTriggers.Value = DefIncludeTriggers;
            TerrainLayer.Value = DefTerrainLayer;
            SkipGameLayers.Value = DefSkipGameLayers;
            HitBackFaces.Value = true;
            SkipForeignWeapons.Value = DefSkipForeignWeapons;
            ForeignPrefixes.Value = DefForeignPrefixes;
            // Written after all entries are reset. Until the number is stored, every start repeats
            // the reset.
            schema.Value = Schema;
            MelonLogger.Msg("[WallClimb] СХЕМА {0} -> {1}: значения сброшены к дефолтам кода.", was, Schema);
        }

        // Logged after the possible reset, so these lines show the values the mod actually runs
        // with, not the ones read from disk.
        MelonLogger.Msg("[WallClimb] захват: радиус={0:F2}м вверх={1:F2} вниз={2:F2} grip={3} триггер={4} индикатор={5} оставлятьКомпонент={6} маркерClimbable={7} кинемRigidbody={8}",
            GrabRadius.Value, GrabUpRange.Value, GrabDownRange.Value, GrabWithGrip.Value, GrabWithTrigger.Value, ShowIndicator.Value, KeepComponent.Value, UseClimbableMarker.Value, AddKinematicRigidbody.Value);
        MelonLogger.Msg("[WallClimb] хват: ближайшаяТочка={0} проверкаЗазора={1} рвётсяНа={2:F2}м",
            UseClosestPoint.Value, RequireClearance.Value, BreakDistance.Value);
        MelonLogger.Msg("[WallClimb] поверхности: стены upness<{0:F2}; потолок (нормаль вниз)={1}; верх плиты (нормаль вверх)={2} от {3:F2}м над шаром",
            MaxUpness.Value, AllowCeiling.Value, AllowFloor.Value, TopSurfaceMinHeight.Value);
        // The middle figure is the derived launch speed rather than a stored setting. With the
        // default apex of 0.7 m and gravity 9.81, it logs about 3.71 m/s.
        MelonLogger.Msg("[WallClimb] прыжок со стены: включён={0} апекс={1:F2}м (v={2:F2}м/с) толчок={3:F2}м/с",
            WallJumpEnabled.Value, WallJumpApex.Value, SpeedForApex(), WallJumpAway.Value);
        // After a reset schema.Value already equals Schema, so this prints the current number, not
        // the one found on disk.
        MelonLogger.Msg("[WallClimb] стена: upness<{0:F2} статика={1} минВысота={2:F2}м схема={3}", MaxUpness.Value, RequireStatic.Value, MinWallHeight.Value, schema.Value);
    }

    /// <summary>
    /// Vertical launch speed that reaches WallJumpApex metres at the top of a ballistic arc: v =
    /// sqrt(2·g·h). Example: g = 9.81, h = 0.7 gives sqrt(13.734) ≈ 3.71 m/s. Doubling the apex
    /// multiplies the speed by about 1.41, not 2.
    /// </summary>
    public static float SpeedForApex() {
        // Unity gravity normally points down with a negative y, so the magnitude is taken. A scene
        // with sideways gravity contributes only its y part.
        float g = Mathf.Abs(Physics.gravity.y);
        // With near-zero vertical gravity the formula would give almost no speed, so standard
        // Earth gravity is substituted to keep the jump usable.
        if (g < 0.01f) g = 9.81f;
        // A negative configured apex is clamped to 0, giving speed 0 instead of the NaN that
        // Mathf.Sqrt would return for a negative argument.
        return Mathf.Sqrt(2f * g * Mathf.Max(0f, WallJumpApex.Value));
    }

    /// <summary>Слои игровых сущностей.</summary>
    private static readonly string[] SkipLayers = {
        "PlayerBody", "PlayerHead", "Hand", "Cosmetic", "Menu", "UI", "Trigger",
    };
}

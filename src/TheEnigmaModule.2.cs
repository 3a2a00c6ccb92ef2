using FMOD.Studio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monocle;
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;

namespace Celeste.Mod.TheEnigma;

public class TheEnigmaModule : EverestModule
{
    public static TheEnigmaModule Instance { get; private set; }

    public override Type SettingsType => typeof(TheEnigmaModuleSettings);
    public static TheEnigmaModuleSettings Settings => (TheEnigmaModuleSettings)Instance._Settings;

    public override Type SaveDataType => typeof(TheEnigmaModuleSaveData);
    public static TheEnigmaModuleSaveData SaveData => (TheEnigmaModuleSaveData)Instance._SaveData;

    public TheEnigmaModule()
    {
        Instance = this;
#if DEBUG
        // debug builds use verbose logging
        Logger.SetLogLevel(nameof(TheEnigmaModule), LogLevel.Verbose);
#else
        // release builds use info logging to reduce spam in log files
        Logger.SetLogLevel(nameof(TheEnigmaModule), LogLevel.Info);
#endif
    }

    public override void Load()
    {
        On.Celeste.Dialog.Get += Methods.Dialog_Get;
        On.Celeste.Dialog.Get += Dialog_Get;
        On.Celeste.CrystalStaticSpinner.OnPlayer += CrystalStaticSpinner_OnPlayer;
        On.Celeste.HeartGem.Collect += HeartGem_Collect;
        On.Celeste.CS07_Ending.OnBegin += CS07_Ending_OnBegin;
        On.Celeste.TheoPhone.Update += TheoPhone_Update;
        On.Celeste.TheoPhone.ctor += TheoPhone_ctor;
        On.Celeste.Player.Update += Player_Update;
        On.Celeste.Level.LoadLevel += Level_LoadLevel;
    }

    public override void Initialize()
    {
    }
    public override void Unload()
    {
        On.Celeste.Dialog.Get -= Methods.Dialog_Get;
        On.Celeste.Dialog.Get -= Dialog_Get;
        On.Celeste.CrystalStaticSpinner.OnPlayer -= CrystalStaticSpinner_OnPlayer;
        On.Celeste.HeartGem.Collect -= HeartGem_Collect;
        On.Celeste.CS07_Ending.OnBegin -= CS07_Ending_OnBegin;
        On.Celeste.TheoPhone.Update -= TheoPhone_Update;
        On.Celeste.TheoPhone.ctor -= TheoPhone_ctor;
        On.Celeste.Player.Update -= Player_Update;
        On.Celeste.Level.LoadLevel -= Level_LoadLevel;
    }

    private static bool Dialog_Get_Switch = false;
    private static string Dialog_Get(On.Celeste.Dialog.orig_Get orig, string name, Language language)
    {
        return Dialog_Get_Switch ? name : orig(name, language);
    }
    private static void Level_LoadLevel(On.Celeste.Level.orig_LoadLevel orig, Level self, Player.IntroTypes playerIntro, bool isFromLoader)
    {
        orig(self, playerIntro, isFromLoader);

        if (self.Session.Area.SID.ToLower().Equals("normetra/theenigma/prologue") && self.Session.Level.ToLower().Equals("a-02"))
        {
            self.Add(new DashCode());
        }
        if (self.Session.Area.ID == 6 && self.Session.Level.ToLower().Equals("04c"))
        {
            self.Lighting.Alpha = self.Session.DarkRoomAlpha;
        }
    }

    private static Stringer heartGemKey = default(Stringer);
    private static Stringer heartGemMessage = default(Stringer);
    private static Stringer area10Message = default(Stringer);

    private static FieldInfo _movementCounter = typeof(Actor).GetField("movementCounter", BindingFlags.NonPublic | BindingFlags.Instance);
    private static void Player_Update(On.Celeste.Player.orig_Update orig, Player self)
    {
        orig(self);
        Level level = (Level)self.Scene;
        if (level.Session.Area.ID == 10 && level.Session.Level.Equals("e-01"))
        {
            Vector2 movementCounter = (Vector2)_movementCounter.GetValue(self);
            Data data = new Data
            {
                X = movementCounter.X,
                Y = self.Position.X,
                ID = (int)level.Session.Time
            };

            area10Message.FromString("1037128497 237596451 2073988917 1181998135");
            area10Message.D1 ^= data.D1;
            area10Message.D2 ^= data.D3;
            area10Message.D3 ^= data.D2 ^ data.D1;
            area10Message.D4 ^= data.D2;

            if (area10Message.ReadString().Equals("72343678"))
            {
                area10Message.FromString("7471151 6553705 7077988 2097253");
                area10Message.D1 ^= data.D1;
                area10Message.D2 ^= data.D3;
                area10Message.D3 ^= data.D2 ^ data.D1;
                area10Message.D4 ^= data.D2;

                Dialog_Get_Switch = true;
                self.Scene.Add(new MiniTextbox(area10Message.ReadString()));
                Dialog_Get_Switch = false;
            }
        }
    }

    private static FieldInfo _light = typeof(TheoPhone).GetField("light", BindingFlags.NonPublic | BindingFlags.Instance);
    private static void TheoPhone_ctor(On.Celeste.TheoPhone.orig_ctor orig, TheoPhone self, Vector2 position)
    {
        orig(self, position);

        self.Add(new Coroutine(TheoPhone_Routine(self), true));
    }

    private struct PhoneLight
    {
        public VertexLight light;
    }
    private static void Toggle(ref PhoneLight a) { a.light.Visible = !a.light.Visible; }
    private static void On(ref PhoneLight a) { a.light.Visible = true; }
    private static void Off(ref PhoneLight a) { a.light.Visible = false; }

    private static IEnumerator TheoPhone_Routine(TheoPhone self)
    {
        PhoneLight phoneLight = new PhoneLight();
        phoneLight.light = (VertexLight)_light.GetValue(self);
        string morse = "-.- . . -. ... . -. ... .";
        while (true)
        {
            foreach (char c in morse)
            {
                switch (c)
                {
                    case '.':
                        On(ref phoneLight);
                        yield return 0.3f;
                        Off(ref phoneLight);
                        break;
                    case '-':
                        On(ref phoneLight);
                        yield return 0.9f;
                        Off(ref phoneLight);
                        break;
                    case ' ':
                        yield return 0.9f;
                        break;
                    case '/':
                        yield return 2.1f;
                        break;
                }
                yield return 0.3f;
            }
            yield return 5f;
        }
    }

    private static void TheoPhone_Update(On.Celeste.TheoPhone.orig_Update orig, TheoPhone self)
    {
        typeof(ComponentList).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(self.Components, Array.Empty<object>());
    }

    private static void CS07_Ending_OnBegin(On.Celeste.CS07_Ending.orig_OnBegin orig, CS07_Ending self, Level level)
    {
        Dialog_Get_Switch = true;
        self.Scene.Add(new MiniTextbox("At the beginning, jumpthroughs told a story."));
        Dialog_Get_Switch = false;
        orig(self, level);
    }
    private static void HeartGem_Collect(On.Celeste.HeartGem.orig_Collect orig, HeartGem self, Player player)
    {
        Level level = self.Scene as Level;
        AreaKey area = level.Session.Area;
        string encryptionKey = AreaData.Get(level).Mode[(int)area.Mode].PoemID.ToLower() + area.ChapterIndex.ToString()
                               + self.X.ToString() + self.Y.ToString();

        while (encryptionKey.Length < 16)
            encryptionKey += encryptionKey;

        try
        {
            Dialog_Get_Switch = true;
            self.Scene.Add(new MiniTextbox(Encryption.DecryptText("AAC58FE873A522EBBB7B94426BA80341",
                                                                  encryptionKey)));
            Dialog_Get_Switch = false;
        }
        catch
        {
            Dialog_Get_Switch = false;
        }

        orig(self, player);
    }

    private static void CrystalStaticSpinner_OnPlayer(On.Celeste.CrystalStaticSpinner.orig_OnPlayer orig, CrystalStaticSpinner self, Player player)
    {
        orig(self, player);
        Methods.MakeMiniDialog(self.Scene, Encryption.DecryptText("B6F8CB5ADC460E592B5603963C0ADB9A6B84B172EB6E13FB49FA6075628E26C5",
                                                            self.X, self.Y, ((Level)self.Scene).Session.Area.ID));
    }
}

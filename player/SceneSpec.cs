// What the scene holds, as data: the objects placed by name and the rules for filling serialized fields.
using System.Collections.Generic;

namespace Player
{
    static class SceneSpec
    {
        /// <summary>
        /// Objects under the root, parents first: "[-]path [Component ...] [&gt;GameCtrlMethod]".
        /// A leading "-" starts the object inactive; "&gt;M" binds its Button to GameCtrl.M as the Inspector would.
        /// Objects right under the root are screen-sized unless marked "small"; all others are 100x100.
        /// Each popup below is added as "-Name Name" (inactive, with the component of its own name).
        /// </summary>
        public static readonly string[] Objects =
        {
            "GameMain GameMain", "GameCtrl GameCtrl", "EffectsManager EffectsManager", "AudioCtrl AudioCtrl",
            "ADManager ADManager",
            "GameMenu",
            "GameMenu/bigTree BigTree",
            "GameMenu/numInfo",
            "GameMenu/numInfo/diamondImage Image",
            "GameMenu/numInfo/coinImage Image",
            "GameMenu/marketBtn Button >OpenFruitMarketUI",
            "GameMenu/turntableBtn Button TurntableButton >OpenLuckyTurntableUI",
            "GameMenu/settingBtn Button >OpenSettingUI",
            "GameMenu/howToPlayBtn Button >OpenHowToPlayUI",
            "GameMenu/promptBtn PromptButton",
            "-TaskUI TaskUI",
            "-WithdrawUI PadUserInfo",
            "WithdrawUI/withdrawalsRecordBtn Button >OpenWithdrawalsRecordUI",
            "lowBar",
            "lowBar/homeButton Button >OpenHomeUI",
            "lowBar/taskButton Button >OpenTaskUI",
            "lowBar/myButton Button >OpenMyInfoUI",
            "-LoadingUI",
            "LoadingUI/progressBar Slider",
            "-LuckyTurntableUI TurntableUI",
            "*",   // the popups go here
            "HelpUI HelpUI",
            "-GuideMask Guide",
            "-hand Image small",
            "cube CubeCtrl small",
        };

        public static readonly string[] Popups =
        {
            "RedEnvelopeUI", "WithdrawalsRecordUI", "TaskADAuthorityUI", "TaskSpecialUI", "SettingUI",
            "UserAgreementUI", "PrivacyPolicyUI", "AccountCancellationUI", "ProtectionGuidelinesUI", "WXLoadingUI",
            "TurntableCompleteUI", "TurntableRecordUI", "TurntableHelpUI", "TurntableResetUI", "CaskUI",
            "AccelerateSunUI", "FruitMarketUI", "CollectUI", "AppleCollectUI", "WeedingUI", "HowToPlayUI",
            "ReceiveUI", "ReceiveCompleteUI",
        };

        /// <summary>Components that always come with another (a Button is drawn by an Image, and so on).</summary>
        public static readonly Dictionary<string, string> With = new Dictionary<string, string>
        {
            ["Button"] = "Image",
            ["Apple"] = "Button", ["WaterDrop"] = "Button", ["BigSunshine"] = "Button", ["Sunshine"] = "Button",
            ["WaterHole"] = "Button",
            ["TurntableLight"] = "Image",
            ["Guide"] = "EventPermeate Image",
            ["CaskUI"] = "DialogEnterAnim", ["SettingUI"] = "DialogEnterAnim", ["WeedingUI"] = "DialogEnterAnim",
        };

        /// <summary>
        /// Rules for a serialized field, keyed "Type.field" ("Type.*" applies to every field of Type). Words:
        /// N array length; "-" inactive; "skip" left unset; "prefab" a template under the inactive prefab root
        /// (fields named *Prf / prefab* are templates anyway); "self" the owner's own object; "@path" an object
        /// of the scene ("@." the root, "@*" the root's child of the field's name, any case); "^field" created
        /// under that other field's object; "/name" a blank child; "Type" an added component; "Type*N" N
        /// children each with that component; "field=other" sets the made object's field to the owner's field other.
        /// </summary>
        public static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            ["GameMain.*"] = "^gameMenu",
            ["GameMain.mainCanvas"] = "@.",
            ["GameMain.grassLauncher"] = "^mainCanvas",
            ["GameMain.gameMenu"] = "@GameMenu",
            ["GameMain.numInfo"] = "@GameMenu/numInfo",
            ["GameMain.hand"] = "@hand",
            ["GameMain.appleArray"] = "5",
            ["GameMain.grassArray"] = "3",
            ["GameMain.waterDrop"] = "3",
            ["GameMain.sunHeap"] = "3",
            ["GameMain.coinNumText"] = "^numInfo",
            ["GameMain.appleNumText"] = "^numInfo",
            ["GameMain.cutGrassBtn"] = "/redDot",
            ["GameMain.accelerateSunBtn"] = "/redDot",

            ["GameCtrl.*"] = "@*",
            ["GameCtrl.toastUIPrf"] = "ToastUI",
            ["ToastUI.toast"] = "self CanvasGroup",
            ["ToastUI.textTitle"] = "ContentSizeFitter ^toast",
            ["ToastUI.textContent"] = "ContentSizeFitter ^toast",

            ["EffectsManager.fullSunshineEffect"] = "prefab /bg",
            ["EffectsManager.appleChangeEffect"] = "prefab",
            ["EffectsManager.bigAppleLight1EffectFrame"] = "prefab SkeletonAnimation*1",
            ["EffectsManager.bigAppleLight2Effect"] = "prefab",
            ["EffectsManager.addWaterTextPrf"] = "Text CanvasGroup",
            ["EffectsManager.addAppleTextPrf"] = "Text CanvasGroup",
            ["EffectsManager.addCoinTextPrf"] = "Text CanvasGroup",
            ["EffectsManager.subWaterTextPrf"] = "Text CanvasGroup",
            ["EffectsManager.mainUIAppleIcon"] = "@GameMenu/numInfo/diamondImage",
            ["EffectsManager.mainUICoinIcon"] = "@GameMenu/numInfo/coinImage",

            ["AudioCtrl.onClickAS"] = "clip=click",

            ["HelpUI.hand"] = "@hand",
            ["HelpUI.helpInfoGroup"] = "-",
            ["HelpUI.helpInfoPanelArray"] = "7 - ^helpInfoGroup",
            ["HelpUI.helpInfoGroupBgBtn"] = "^helpInfoGroup",
            ["HelpUI.shieldBg"] = "-",

            ["Apple.light1"] = "skip",
            ["Apple.appleSArray"] = "5",
            ["Apple.timeBar"] = "-",
            ["WaterHole.WaterHoleSArray"] = "3",
            ["WaterHole.waterHoleTips"] = "-",
            ["WaterHole.infoText"] = "^waterHoleTips",
            ["TurntableButton.turntable"] = "/turntableIn",
            ["PromptButton.tipsObj"] = "-",
            ["PromptButton.tipsText"] = "^tipsObj",
            ["PromptButton.tipsCloseBtn"] = "^tipsObj",

            ["TaskUI.objCoinInfo"] = "BarIconAndNum",
            ["TaskUI.objDripInfo"] = "BarIconAndNum",
            ["TaskUI.objSignInPad"] = "PadSignIn",
            ["TaskUI.objTaskList"] = "^objTaskPad",
            ["TaskUI.approveText"] = "-",
            ["TaskUI.prefabTaskItem"] = "TaskItem",
            ["PadSignIn.objSignInList"] = "SignInItem*7",

            ["CaskUI.caskImageSArray"] = "3",
            ["FruitMarketUI.pricelArray"] = "4",
            ["FruitMarketUI.showPriceBtn"] = "ButtonClickInterval",
            ["AccelerateSunUI.ripeNowBtn"] = "ButtonClickInterval /playImage /textImage",
            ["AccelerateSunUI.add4HBtn"] = "ButtonClickInterval /playImage /textImage",

            ["CollectUI.spRates"] = "3",
            ["CollectUI.objCollectInfo"] = "ContentSizeFitter",
            ["CollectUI.imgCollectIcon"] = "^objCollectInfo",
            ["CollectUI.textCollectNum"] = "^objCollectInfo",
            ["CollectUI.multiRate"] = "^btnRewardAd",
            ["CollectUI.singleRate"] = "^btnRewardAd",
            ["CollectUI.imgRate"] = "^multiRate",
            ["ReceiveUI.spRates"] = "3",
            ["ReceiveUI.objReceiveInfo"] = "ContentSizeFitter",
            ["ReceiveUI.imgReceiveIcon"] = "^objReceiveInfo",
            ["ReceiveUI.textReceiveNum"] = "^objReceiveInfo",
            ["ReceiveUI.multiRate"] = "^btnReceiveAd",
            ["ReceiveUI.singleRate"] = "^btnReceiveAd",
            ["ReceiveUI.imgRate"] = "^multiRate",
            ["ReceiveCompleteUI.spRates"] = "3",
            ["ReceiveCompleteUI.objReceiveInfo"] = "ContentSizeFitter",
            ["ReceiveCompleteUI.imgReceiveIcon"] = "^objReceiveInfo",
            ["ReceiveCompleteUI.textReceiveNum"] = "^objReceiveInfo",
            ["TurntableCompleteUI.spRates"] = "3",
            ["TurntableCompleteUI.multiRate"] = "^btnReceiveAd",
            ["TurntableCompleteUI.singleRate"] = "^btnReceiveAd",
            ["TurntableCompleteUI.imgRate"] = "^multiRate",

            ["TurntableUI.objLightBar"] = "TurntableLight*12",
            ["TurntableUI.objTurntablePlate"] = "PlateItem*8",
            ["TurntableUI.objExchangePad"] = "ExchangeItem*1",
            ["TurntableRecordUI.objRecordList"] = "ContentSizeFitter ^objRecordListSV",
            ["TurntableRecordUI.prefabRecordItem"] = "TurntableRecordItem",
            ["TurntableHelpUI.textContent"] = "ContentSizeFitter",
            ["WithdrawalsRecordUI.objRecordList"] = "ContentSizeFitter ^objRecordListSV",
            ["WithdrawalsRecordUI.prefabRecordItem"] = "CashRecordItem",
            ["CashRecordItem.textRecordTime"] = "ContentSizeFitter",
            ["CashRecordItem.textRecordNum"] = "ContentSizeFitter",
            ["CashRecordItem.textRecordStatus"] = "ContentSizeFitter",
            ["WeedingUI.objGrass1"] = "GrassItem",
            ["WeedingUI.objGrass2"] = "GrassItem",
            ["WeedingUI.objGrass3"] = "GrassItem",

            ["SettingUI.contactWay"] = "-",
            ["RedEnvelopeUI.playerImage"] = "^intactUI",
            ["RedEnvelopeUI.openREBtn"] = "^intactUI",
            ["RedEnvelopeUI.closeREBtn"] = "^intactUI",
            ["RedEnvelopeUI.disassembledUI"] = "-",
            ["RedEnvelopeUI.rewardCoinNumText"] = "^disassembledUI",
            ["RedEnvelopeUI.hadCoinNumText"] = "^disassembledUI",
            ["RedEnvelopeUI.continueBtn"] = "^disassembledUI",
            ["RedEnvelopeUI.withdrawalsNowBtn"] = "^disassembledUI",
            ["UserAgreementUI.infoText"] = "^content",
            ["PrivacyPolicyUI.infoText"] = "^content",
        };

        /// <summary>Length of an array field with no rule.</summary>
        public const int DefaultArrayLength = 3;
        /// <summary>How deep the filler goes into the fields of objects it has made itself.</summary>
        public const int MaxDepth = 6;
    }
}

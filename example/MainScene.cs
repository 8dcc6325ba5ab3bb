// Builds the main scene as the engine would load it: the objects, their inspector fields and the
// buttons the inspector wires, in an order where each Start finds the instances it uses.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// In this engine every GameObject starts with a RectTransform, so the cast holds; width and
    /// height default to 0.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float width = 0, float height = 0)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the new object keeps a zero local position, so it sits on
        // its parent's position.
        if (parent != null) go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// Each button is 200 by 100 with an Image; a null onClick leaves it without a listener so the
    /// caller can wire it later, as Back and Next are at the end of Build.
    /// </summary>
    public static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        GameObject go = Obj(name, parent, 200, 100);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Text Label(string name, Transform parent, string text = "", float width = 600, float height = 100)
    {
        Text label = Obj(name, parent, width, height).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>Missing art: a blank placeholder.</summary>
    public static Sprite Art(string name)
    {
        // The name is what show prints after sprite=, so a 1 by 1 texture is enough to tell
        // placeholders apart.
        var sprite = new Sprite(new Texture2D(1, 1));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Callers add behaviours after this returns, so behaviours on a hidden child do not awake
    /// until it is shown.
    /// </summary>
    static GameObject Child(string name, Transform parent, bool active = true)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// AddComponent awakes a behaviour at once, before the fields below are set, while Start waits
    /// for the first frame and runs in attach order; so every Start sees its fields, GameInit
    /// starts first and GameController last.
    /// </summary>
    public static void Build()
    {
        GameObject init = Obj("GameInit");
        init.AddComponent<GameInit>();

        GameObject cameraObj = Obj("Main Camera");
        cameraObj.AddComponent<Camera>();

        GameObject centerObj = Obj("RotationCenter");
        centerObj.transform.position = new Vector3(0, 0, 990);
        RotationCenter center = centerObj.AddComponent<RotationCenter>();
        GameObject mainImage = Obj("MainImage", centerObj.transform);
        GameObject triangle = Obj("Triangle", centerObj.transform);
        center.mainRoot = centerObj;
        center.mainCamera = cameraObj;
        center.imageSR = mainImage.AddComponent<SpriteRenderer>();
        center.imageAnimator = mainImage.AddComponent<Animator>();
        // triangle_mesh sits on its own child object and gets the camera's transform rather than
        // the camera object.
        center.triangleObj = triangle.AddComponent<triangle_mesh>();
        center.triangleObj.mainCamera = cameraObj.transform;
        center.rotationSpeed = 10000;
        center.smooth = 0.5f;
        center.finishSmooth = 0.1f;
        center.inertia = 0.05f;
        cameraObj.AddComponent<CameraInit>();

        GameObject soundObj = Obj("SoundCtrl");
        SoundCtrl sound = soundObj.AddComponent<SoundCtrl>();
        sound.bgmAudio = Obj("Bgm", soundObj.transform).AddComponent<AudioSource>();
        sound.otherAudio = Obj("Sfx", soundObj.transform).AddComponent<AudioSource>();
        sound.soundList = new System.Collections.Generic.List<AudioClip>();
        foreach (string clip in new[] { "click", "finish", "ingame", "inmenu", "shutter", "result", "vip" })
            sound.soundList.Add(new AudioClip { name = clip });

        // The canvas matches the screen and is centred on it, so the centre that Drag presses on
        // is the canvas's position.
        Transform canvas = Obj("Canvas", null, Screen.width, Screen.height).transform;
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        GameObject menuObj = Obj("MENU", canvas, Screen.width, Screen.height);
        CanvasGroup menu = menuObj.AddComponent<CanvasGroup>();
        GameObject gameObj = Obj("GAME", canvas, Screen.width, Screen.height);
        CanvasGroup game = gameObj.AddComponent<CanvasGroup>();
        // The menu starts shown and the game view hidden and not interactable; GameController
        // receives both groups as MENU and GAME at the end.
        game.alpha = 0;
        game.interactable = false;

        GameObject settingsObj = Obj("SettingsPanel", canvas);
        SettingCtrl setting = settingsObj.AddComponent<SettingCtrl>();
        settingsObj.AddComponent<Animator>();
        // setting.OnOpen and the other handlers are bound to this SettingCtrl now, though its
        // image and sprite fields are set only below.
        Btn("Settings", canvas, setting.OnOpen);
        Btn("CloseSettings", settingsObj.transform, setting.OnClose);
        setting.soundImage = Btn("Sound", settingsObj.transform, setting.ChangeSoundState).GetComponent<Image>();
        setting.bgmImage = Btn("Music", settingsObj.transform, setting.ChangeBgmState).GetComponent<Image>();
        setting.noAdsBtn = Btn("NoAds", settingsObj.transform, setting.OnBuyNoAd);
        setting.noAdsImage = setting.noAdsBtn.GetComponent<Image>();
        setting.vipImage = Btn("VIP", settingsObj.transform, setting.OnShowVip).GetComponent<Image>();
        Btn("Rate", settingsObj.transform, setting.OnShowRating);
        // sounds is empty, and buttonSound is the Sfx source that SoundCtrl also holds as
        // otherAudio.
        setting.sounds = new AudioSource[0];
        setting.buttonSound = sound.otherAudio;
        // Named placeholders let show tell the on and off sprites apart once one is assigned to an
        // Image.
        setting.soundOnSprite = Art("soundOn");
        setting.soundOffSprite = Art("soundOff");
        setting.bgmOnSpr = Art("bgmOn");
        setting.bgmOffSpr = Art("bgmOff");
        setting.VipOnSpr = Art("vipOn");
        setting.VipOffSpr = Art("vipOff");
        setting.noAdOnSpr = Art("noAdOn");
        setting.noAdOffSpr = Art("noAdOff");

        PlayingCtrl playing = gameObj.AddComponent<PlayingCtrl>();
        // Back and Next get no listener here because GameController does not exist yet; both are
        // wired to SetGrid at the end of Build.
        GameObject backButton = Btn("Back", gameObj.transform, null).gameObject;
        playing.resultObj = Obj("Result", gameObj.transform);
        playing.resultImg = playing.resultObj.AddComponent<Image>();
        // The result effects and the newbie hint start hidden; Amazing, FrameBG, Frame and
        // CameraCircle start shown inside Result.
        playing.resultEffect1 = Child("ResultEffect1", playing.resultObj.transform, false);
        playing.resultEffect2 = Child("ResultEffect2", playing.resultObj.transform, false);
        playing.amazingAni = Child("Amazing", playing.resultObj.transform).AddComponent<Animator>();
        playing.frameBG = Child("FrameBG", playing.resultObj.transform).AddComponent<Animator>();
        playing.frameObj = Child("Frame", playing.resultObj.transform).AddComponent<Animator>();
        Btn("SavePhoto", playing.frameObj.transform, playing.SaveFinishImg);
        playing.frameObj2 = Child("CameraCircle", playing.resultObj.transform).AddComponent<Animator>();
        Button next = Btn("Next", playing.resultObj.transform, null);
        playing.nextAni = next.gameObject.AddComponent<Animator>();
        playing.newbieObj = Child("Newbie", gameObj.transform, false);

        GameObject msgObj = Obj("FloatMsg", canvas);
        FloatMsgCtrl floatMsg = msgObj.AddComponent<FloatMsgCtrl>();
        msgObj.AddComponent<Animator>();
        // The message background is itself a button that closes the message, and it is hidden only
        // after its frame and text are built inside it.
        floatMsg.bgObj = Btn("MsgBg", msgObj.transform, floatMsg.OnClose).gameObject;
        floatMsg.frameImg = Child("MsgFrame", floatMsg.bgObj.transform).GetComponent<Image>();
        floatMsg.frameImg.rectTransform.sizeDelta = new Vector2(700, 315);
        floatMsg.msgTxt = Label("MsgText", floatMsg.frameImg.transform, "", 800, 150);
        floatMsg.bgObj.SetActive(false);

        GameObject vipObj = Obj("VipView", canvas);
        VIPView vip = vipObj.AddComponent<VIPView>();
        vipObj.AddComponent<Animator>();
        // The page is built as a button but gets no listener; Monthly and Yearly carry only
        // toggles, so once the page is shown, tap flips their isOn.
        vip.pageObject = Btn("VipPage", vipObj.transform, null).gameObject;
        vip.btnMonth = Obj("Monthly", vip.pageObject.transform);
        vip.btnMonth.AddComponent<Toggle>();
        vip.btnYear = Obj("Yearly", vip.pageObject.transform);
        vip.btnYear.AddComponent<Toggle>().isOn = true;
        vip.btnInfo = Btn("VipInfo", vip.pageObject.transform, null);
        vip.btnOK = Btn("VipOK", vip.pageObject.transform, null);
        vip.pageObject.SetActive(false);

        GameObject ratingObj = Obj("RatingPanel", canvas);
        // The panel is hidden before its behaviours are added, so RatingPanel, StarChanging and
        // every StarClickHandler stay unawoken, and unstarted, until the panel is first shown.
        ratingObj.SetActive(false);
        RatingPanel rating = ratingObj.AddComponent<RatingPanel>();
        StarChanging stars = ratingObj.AddComponent<StarChanging>();
        rating.StarChanging = stars;
        stars.Stars = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject star = Child("Star" + (i + 1), ratingObj.transform);
            star.AddComponent<StarClickHandler>().Grade = i + 1;
            // Stars holds each star's hidden StarOn overlay, not the star itself.
            stars.Stars[i] = Child("StarOn", star.transform, false);
        }
        // One button serves both RatingPanel and StarChanging and starts non-interactable.
        rating.OKBtn = stars.OKBtn = Btn("RateOK", ratingObj.transform, rating.OnOKClick);
        rating.OKBtn.interactable = false;
        rating.CloseBtn = Btn("RateClose", ratingObj.transform, rating.OnCloseClick);

        // Tips live under GAME: five rows, TipRow1 to TipRow5, each listing its three stars
        // TipStar0 to TipStar2 in order.
        GameObject tipObj = Obj("TipUI", gameObj.transform);
        TipUICtrl tips = tipObj.AddComponent<TipUICtrl>();
        for (int i = 0; i < 5; i++)
        {
            GameObject row = Obj("TipRow" + (i + 1), tipObj.transform);
            GameObjContainer rowStars = row.AddComponent<GameObjContainer>();
            rowStars.GameObjList = new System.Collections.Generic.List<GameObject>();
            for (int j = 0; j < 3; j++) rowStars.GameObjList.Add(Child("TipStar" + j, row.transform));
            tips.sprList.Add(row);
        }

        GameObject particlesObj = Obj("Particles", canvas);
        UIParticles particles = particlesObj.AddComponent<UIParticles>();
        // particles holds one ParticleSystem; the win effect's system is added before the effect
        // is hidden.
        particles.particles = new[] { Obj("Particle", particlesObj.transform).AddComponent<ParticleSystem>() };
        particles.winEffect = Obj("WinEffect", particlesObj.transform);
        particles.winEffect.AddComponent<ParticleSystem>();
        particles.winEffect.SetActive(false);

        // The gallery: a sticky header over a scroll view whose content is the grid container,
        // with the row, single tile and chapter title templates inside it.
        GameObject header = Obj("Header", menuObj.transform);
        GameObjContainer headerTexts = header.AddComponent<GameObjContainer>();
        Text topTitle = Label("HeaderText1", header.transform, "My Gallery");
        headerTexts.GameObjList = new System.Collections.Generic.List<GameObject> { topTitle.gameObject, Label("HeaderText2", header.transform).gameObject };
        GameObject scrollObj = Obj("ScrollView", menuObj.transform, Screen.width, Screen.height);
        ScrollRect scroll = scrollObj.AddComponent<ScrollRect>();
        // Content starts 0 high; the VerticalLayoutGroup arranges its children every frame, and
        // the host's scroll command moves Content's local y.
        GameObject content = Obj("Content", scrollObj.transform, Screen.width, 0);
        content.AddComponent<VerticalLayoutGroup>();
        scroll.content = (RectTransform)content.transform;
        // Row, Single and ChapterTitle are the templates GameController receives as doubleItem,
        // singleItem and splitLineItem; Row lists its two tiles in order.
        GameObject row2 = Obj("Row", content.transform, Screen.width, 500);
        GameObjContainer rowTiles = row2.AddComponent<GameObjContainer>();
        rowTiles.GameObjList = new System.Collections.Generic.List<GameObject> { Tile(row2.transform), Tile(row2.transform) };
        GameObject single = Tile(content.transform);
        // Renamed so Find can tell it apart: Tile and Tile#2 are the row's tiles, and Single is
        // the lone one.
        single.name = "Single";
        GameObject title = Obj("ChapterTitle", content.transform, Screen.width, 100);
        Label("TitleText", title.transform);

        // Fade is created after every other canvas child, so it is the last sibling; it starts
        // opaque black.
        Image fade = Obj("Fade", canvas, Screen.width, Screen.height).AddComponent<Image>();
        fade.color = new Color(0, 0, 0, 1);

        // Its fields reuse the objects built above; sprites is an empty array rather than null.
        GameController controller = Obj("GameController").AddComponent<GameController>();
        controller.MENU = menu;
        controller.GAME = game;
        controller.fadeImage = fade;
        controller.fadeSpeed = 2;
        controller.backButton = backButton;
        controller.nextButton = next.gameObject;
        controller.gridContainer = content.transform;
        controller.doubleItem = row2;
        controller.singleItem = single;
        controller.splitLineItem = title;
        controller.sprites = new Sprite[0];
        controller.rotationCenter = center;
        controller.uiParticlesParent = (RectTransform)canvas;
        controller.ratingPanel = rating;
        controller.scrollObj = scroll;
        controller.titleObj = header;
        controller.contentObj = content;
        controller.topTitleObj = topTitle;
        backButton.GetComponent<Button>().onClick.AddListener(controller.SetGrid);
        next.onClick.AddListener(controller.SetGrid);
    }

    /// <summary>A gallery tile: number, picture, grey cover, VIP and ad badges and the lock.</summary>
    static GameObject Tile(Transform parent)
    {
        // The Button gets no listener here; only the picture starts shown, while the grey cover,
        // badges and lock start hidden.
        GameObject tile = Obj("Tile", parent, 500, 500);
        tile.AddComponent<Image>();
        tile.AddComponent<Button>();
        GridButton grid = tile.AddComponent<GridButton>();
        grid.indexText = Label("Index", tile.transform);
        grid.image = Child("Img", tile.transform).GetComponent<Image>();
        grid.greyimage = Child("Grey", tile.transform, false).GetComponent<Image>();
        grid.vipBtn = Child("Vip", tile.transform, false);
        grid.adBtn = Child("Ad", tile.transform, false);
        grid.lockObj = Child("Lock", tile.transform, false);
        return tile;
    }
}

/*
 * Builds the game's one scene in code, in a fixed order: the skin and settings assets first,
 * registered with Resources by type name, then the manager objects, the camera, the snowball and
 * player prefabs, the field, the lighting and the UI panels, ending with StateManager and the
 * title. The static skinData dictionary and the Camera property are shared state that later steps
 * read, so BuildSkins has to run before any skin lookup and the camera has to exist before
 * BuildSnowBall. Objects are wired through the SceneTools helpers by member name. Several panels
 * read members back with Get after Fill, so within each panel the order of Set, Fill and Labels
 * matters.
 */
using System.Collections.Generic;
using HyperCasual.Consent;
using HyperCasual.CrossPromotion;
using HyperCasual.Store.Purchase;
using HyperCasual.User;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using UnityEngine.Video;
using static SceneTools;

/// <summary>
/// Builds, in code, the objects the game's one scene holds, with the references and values the
/// scene gives them, and hands the settings assets to Resources. Everything is created between
/// Engine.BeginScene and Engine.EndScene, so Awake runs once the scene is wired.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Handed to GameRuleController as defaultEnemyNum, next to a single enemy prefab built from
    /// the same code as the player.
    /// </summary>
    public const int EnemyCount = 4;
    /// <summary>Nothing listens here: the cross-promotion requests must fail and the game go on.</summary>
    public const string CrossPromotionHost = "http://127.0.0.1:9";

    /// <summary>Skin names of the "Character" group: the default skin, then one per achievement key.</summary>
    public static readonly string[] CharacterSkins =
    {
        "default", "champion", "champTotal10", "champTotal30", "champTotal50", "champTotal100", "champTotal200",
        "findHiddenButton", "Kill4In1Game", "Kill6In1Game", "BlowDistanceTotal10000",
        "KillTotal50", "KillTotal100", "KillTotal300", "KillTotal1000", "loginTommorow", "loginContinue7",
        "Rank1Silver", "Rank2Gold", "Rank3Diamond", "Rank4Expert", "Rank5Master",
        "Rank6Legend", "Rank6Legend2", "Rank6Legend3", "run100m", "run1000m", "run10000m",
        "x2Snowball", "x4Snowball", "tournament1_santa", "_vip_gold",
    };

    /// <summary>
    /// Six colours. Skins take them in turn by index modulo six, so index 7 (findHiddenButton) gets
    /// the red entry. The same array object, not a copy, is also assigned to the scene
    /// SkinManager's Colors.
    /// </summary>
    static readonly Color[] Palette =
    {
        new Color(1f, 1f, 1f), new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.5f, 0.9f),
        new Color(0.2f, 0.8f, 0.3f), new Color(1f, 0.8f, 0.1f), new Color(0.6f, 0.3f, 0.8f),
    };

    /// <summary>
    /// Null until Build has run. After that it is the player holder that the rule, score, camera
    /// and VIP managers were given.
    /// </summary>
    public static BallHolderController Player { get; private set; }
    /// <summary>
    /// Set before BuildSnowBall, which reads its transform for the snowball's mainCamera. Null
    /// until Build has reached the camera step.
    /// </summary>
    public static Camera Camera { get; private set; }

    /// <summary>
    /// Filled by BuildSkins and read later in Build (tournament prize, skin models) and in
    /// BuildTitle (NinjaSkinData). A missing key throws KeyNotFoundException.
    /// </summary>
    static Dictionary<string, SkinData> skinData;

    public static void Build()
    {
        // Clearing drops the entries of any earlier Build, because this Build registers the camera
        // and the player again.
        Known.Clear();
        Engine.BeginScene();

        // Must come first: skinData, which later steps index by skin name, is only filled here.
        BuildSkins();
        BuildSettingsAssets();

        var managers = Go("Managers");
        // Each manager is added as a child of Managers and kept in a local, so that its references
        // can be set once the objects they point to exist further down.
        var rule = Add<GameRuleController>("GameRuleController", managers.transform);
        var score = Add<ScoreManager>("ScoreManager", managers.transform);
        var setting = Add<SettingManager>("SettingManager", managers.transform);
        // Unqualified, this SkinManager is the scene component, a different type from the
        // HyperCasual.User.SkinManager asset registered in BuildSkins.
        var skins = Add<SkinManager>("SkinManager", managers.transform);
        var tournament = Add<TournamentManager>("TournamentManager", managers.transform);
        Add<SnowballAchievement>("SnowballAchievement", managers.transform);
        var vip = Add<VipManager>("VipManager", managers.transform);
        Add<AdController>("AdController", managers.transform);
        var pool = Add<PoolManager>("PoolManager", managers.transform);
        var fieldManager = Add<FieldManager>("FieldManager", managers.transform);
        var lighting = Add<LightingController>("LightingController", managers.transform);

        // Camera first: the snowball prefab and the UI refer to it.
        var cameraGo = Go("Main Camera");
        cameraGo.tag = "MainCamera";
        Camera = cameraGo.AddComponent<Camera>();
        Camera.fieldOfView = 60;
        var rig = cameraGo.AddComponent<CameraRig>();
        Set(rig, "ratioBySize", 0.5f);
        // Registered in Known under its type, as the player is after it. The enemy built next is
        // not registered.
        Known[typeof(Camera)] = Camera;

        var snowBall = BuildSnowBall();
        // The player gets swipe input, ShootController and PlayerStateController. The enemy built
        // from the same snowball prefab gets AI input and none of those.
        Player = BuildPlayer("Player", snowBall, true);
        Known[typeof(BallHolderController)] = Player;
        var enemy = BuildPlayer("Enemy", snowBall, false);
        // The enemy only serves as the EnemyPrefab template that GameRuleController is given
        // below, together with defaultEnemyNum.
        Engine.MakePrefab(enemy.gameObject);

        Set(rule, "defaultEnemyNum", EnemyCount);
        Set(rule, "player", Player);
        Set(rule, "EnemyPrefab", enemy);
        Set(score, "player", Player);
        // The camera rig follows the player's transform, while CameraState switches between the
        // two settings below.
        Set(rig, "Target", Player.transform);

        var cameraState = Add<CameraState>("CameraState");
        Set(cameraState, "Player", Player);
        Set(cameraState, "camera", Camera);
        Set(cameraState, "cameraRig", rig);
        // Title view: 2.5 up and 7 back, tilted 12 degrees, field of view 40. The in-game view
        // sits higher and further back (14 up, 12 back), looks down at 50 degrees and widens to
        // 60.
        Set(cameraState, "InTitleSetting", CameraSetting(new Vector3(0, 2.5f, -7), new Vector3(12, 0, 0), 40));
        Set(cameraState, "InGameSetting", CameraSetting(new Vector3(0, 14, -12), new Vector3(50, 0, 0), 60));

        // Each pool prefab (snowball, three particle effects, wheel trail) is built as a template
        // with MakePrefab before the pool is given it.
        Set(pool, "snowballPrefab", snowBall);
        Set(pool, "snowballCrashEffectPrefab", Particle("SnowballCrashEffect"));
        Set(pool, "blowEffectPrefab", Particle("BlowEffect"));
        Set(pool, "knockOutEffectPrefab", Particle("KnockOutEffect"));
        var trail = Go("WheelTrail");
        trail.AddComponent<TrailRenderer>();
        // TrailForPool sits on the same object as the TrailRenderer that is added just before it.
        Set(pool, "wheelTrailPrefab", trail.AddComponent<TrailForPool>());
        Engine.MakePrefab(trail);

        // Set after the player prefabs exist. The field's spawn points and DeadArea trigger belong
        // to the field manager, not to the players.
        Set(fieldManager, "field", BuildField());

        BuildLighting(lighting);

        // Only the prize that a claim gives (SnowballAchievement unlocks tournament1_santa).
        Set(tournament, "SpecialRewards", new[] { skinData["tournament1_santa"] });

        var ui = Go("UI");
        // As an overlay canvas: its centre at the screen's centre in world units, away from the
        // arena, so the players that the matching cards hold touch none of the field's colliders.
        ui.transform.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        // The audio source sits on the UI root, not on the camera or a manager.
        ui.AddComponent<AudioSource>();
        var title = Go("TitleUI", ui.transform);

        // The scene SkinManager reads the player's PlayerStateController, which only the player,
        // not the enemy prefab, has.
        Set(skins, "PlayerState", Player.GetComponent<PlayerStateController>());
        Set(skins, "TitleSkinViewer", Go("TitleSkinViewer", title.transform).transform);
        // Only the first 20 of the 32 skin names give models here: index 0 (default) through index
        // 19 (Rank3Diamond), in array order.
        var models = new Model[20];
        for (int i = 0; i < models.Length; i++)
        {
            models[i] = skinData[CharacterSkins[i]].SkinPrefab;
        }
        Set(skins, "SkinPrefabs", models);
        // A direct field assignment, unlike the Set calls around it.
        skins.Colors = Palette;

        // VipUIBase, NoAdsButton and VipPurchaseButton are created here under TitleUI. BuildTitle
        // later finds them by name, so they must exist before BuildTitle runs.
        var vipBase = Go("VipUIBase", title.transform);
        Set(vip, "Player", Player);
        Set(vip, "NoAdsPurchaseButton", PurchaseButton("NoAdsPurchaseButton", Go("NoAdsButton", title.transform).transform));
        Set(vip, "vipPurchaseButton", PurchaseButton("VipPurchaseButton", vipBase.transform));
        // The two product ids are plain strings handed to VipManager. Only they tie these buttons
        // to store products.
        Set(vip, "unityProductIdForNoAds", "snowball.noads");
        Set(vip, "unityProductIdForVIP", "snowball.vip");

        // Each of the two settings lists holds one empty effects object under the UI root.
        Set(setting, "offWhenBatterySaverON", new[] { Go("HighQualityEffects", ui.transform) });
        Set(setting, "offWhenBatterySaverOFF", new[] { Go("LowQualityEffects", ui.transform) });
        Set(setting, "enableVipRoute", true);

        // All panels are built before StateManager and the title, because their Start methods have
        // to subscribe first.
        BuildPanels(ui.transform);
        // After the others, so the pass-through from Back to Title (StateManager.Start) comes after
        // their own Back handlers, which put the match away (the player's held ball among them).
        Add<StateManager>("StateManager", managers.transform);
        // Added last, so its Start (which enters the title) runs after every other Start has
        // subscribed to the states.
        BuildTitle(title);

        // Closes the scene that BeginScene opened. Everything created since then belongs to it.
        Engine.EndScene();
    }

    // ------------------------------------------------------------------ assets

    static void BuildSkins()
    {
        // A fresh dictionary on each call, so a second Build does not keep the skin data of an
        // earlier one.
        skinData = new Dictionary<string, SkinData>();
        var group = new SkinGroup { part = "Character" };
        for (int i = 0; i < CharacterSkins.Length; i++)
        {
            string name = CharacterSkins[i];
            var data = Asset<SkinData>(name);
            // Every third skin can be recoloured: indices 0, 3, 6 … 30, which is 11 of the 32
            // (default, champTotal30, … tournament1_santa). Index 1 (champion) cannot.
            data.CanChangeColor = i % 3 == 0;
            // The model gets palette entry i modulo 6. Its body is colourable only where
            // CanChangeColor is true, so the model flag and the data flag always agree.
            data.SkinPrefab = Model(name, Palette[i % Palette.Length], data.CanChangeColor);
            data.isForVip = name == "_vip_gold";
            skinData[name] = data;
            // Each group entry pairs the skin name with its SkinData and a blank thumbnail named
            // after it, in CharacterSkins order.
            group.skins.Add(new Skin { name = name, obj = data, thumbnail = Blank(name) });
        }
        // Fully qualified because the scene component is also called SkinManager. Resources gets
        // the asset under the type's Name, "SkinManager".
        var manager = Asset<HyperCasual.User.SkinManager>("SkinManager");
        manager.skinGroups.Add(group);
        Resources.Register(typeof(HyperCasual.User.SkinManager).Name, manager);
    }

    static void BuildSettingsAssets()
    {
        // Each settings asset is registered under its type's short Name, the key that a lookup by
        // type name in Resources would use.
        Resources.Register(typeof(UserDataManager).Name, Asset<UserDataManager>("UserDataManager"));

        var consent = Asset<ConsentManager>("ConsentManager");
        Set(consent, "consentDialogPrefab", ConsentDialogPrefab());
        // Both flags are set to true for this build of the scene.
        Set(consent, "isSensitiveRegionForDebug", true);
        Set(consent, "showsDebugLog", true);
        Resources.Register(typeof(ConsentManager).Name, consent);

        var settings = Asset<CrossPromotionAdSettings>("CrossPromotionAdSettings");
        // Two entries, each with a blank VideoClip named after the app. Each link is the
        // unreachable CrossPromotionHost followed by the app, the platform and the link kind.
        foreach (var app in new[] { "othergame1", "othergame2" })
        {
            settings.settings.Add(new CrossPromotionAdSetting
            {
                AppTitleText = app == "othergame1" ? "Other Game 1" : "Other Game 2",
                AppIdentifier = "com.example." + app,
                VideoClip = new VideoClip { name = app },
                IOSClickLink = CrossPromotionHost + "/" + app + "/ios/click",
                IOSImpressionLink = CrossPromotionHost + "/" + app + "/ios/impression",
                AndroidClickLink = CrossPromotionHost + "/" + app + "/android/click",
                AndroidImpressionLink = CrossPromotionHost + "/" + app + "/android/impression",
            });
        }
        var crossPromotion = Asset<CrossPromotionAdManager>("CrossPromotionAdManager");
        // The manager asset refers to the settings asset, and only the manager is registered with
        // Resources.
        Set(crossPromotion, "presetCrossPromotionAdSettings", settings);
        Resources.Register(typeof(CrossPromotionAdManager).Name, crossPromotion);
    }

    /// <summary>
    /// A skin model: body renderer with one material, two wheel-trail anchors; only a skin that can
    /// change colour has a colourable body (bodyMaterialIndex -1 otherwise).
    /// </summary>
    static Model Model(string name, Color color, bool colourable)
    {
        var go = Go(name);
        // Each model gets its own material, so recolouring one skin leaves the others alone.
        var material = BlankMaterial(name);
        material.color = color;
        go.AddComponent<MeshRenderer>().materials = new[] { material };
        var model = go.AddComponent<Model>();
        // The two anchors sit 0.3 to each side of the model's origin, one per wheel trail.
        Set(model, "trailAnchors", new List<Transform>
        {
            Go("TrailAnchorL", go.transform, new Vector3(-0.3f, 0, 0)).transform,
            Go("TrailAnchorR", go.transform, new Vector3(0.3f, 0, 0)).transform,
        });
        Set(model, "bodyMaterialIndex", colourable ? 0 : -1);
        Engine.MakePrefab(go);
        return model;
    }

    static GameObject ConsentDialogPrefab()
    {
        var root = Go("ConsentDialog");
        // The dialog, scaler and canvas groups all live inside the prefab root, and the dialog
        // refers to them by the names set here.
        var dialog = root.AddComponent<ConsentDialog>();
        Set(dialog, "scaler", root.AddComponent<CanvasScaler>());
        Set(dialog, "background", Add<CanvasGroup>("Background", root.transform));
        var box = Add<CanvasGroup>("Dialog", root.transform);
        Add<Text>("ConsentText", box.transform).text = "We use your data for analytics and ads. Do you accept?";
        Set(dialog, "dialog", box);
        // The field name plivacyPolicyButton is used exactly as the component declares it. The
        // label text is separate.
        Set(dialog, "plivacyPolicyButton", Button("PrivacyPolicyButton", box.transform, "Privacy Policy"));
        Set(dialog, "acceptButton", Button("AcceptButton", box.transform, "Accept"));
        Set(dialog, "indicator", Go("Indicator", root.transform).AddComponent<RectTransform>());
        Engine.MakePrefab(root);
        return root;
    }

    static SnowBall BuildSnowBall()
    {
        var go = Go("SnowBall");
        go.tag = "SnowBall";
        // Gravity is off on the ball's body, so a held or rolling ball is not pulled down by the
        // physics engine.
        go.AddComponent<Rigidbody>().useGravity = false;
        // The ball's pivot is its back bottom point, so it grows up and away from its holder.
        var sphere = go.AddComponent<SphereCollider>();
        sphere.radius = 0.5f;
        // With radius 0.5 and centre (0, 0.5, 0.5), the sphere's lowest point is y = 0 and its
        // rearmost point is z = 0, both at the pivot. The model child is placed at the same
        // centre.
        sphere.center = new Vector3(0, 0.5f, 0.5f);
        var model = Go("Model", go.transform, new Vector3(0, 0.5f, 0.5f));
        var ball = go.AddComponent<SnowBall>();
        // Reads the Camera property, which is set earlier in Build. Calling this before it would
        // throw NullReferenceException.
        Set(ball, "mainCamera", Camera.transform);
        Set(ball, "modelTransform", model.transform);
        Engine.MakePrefab(go);
        return ball;
    }

    static ParticleForPool Particle(string name)
    {
        var go = Go(name);
        var system = go.AddComponent<ParticleSystem>();
        var particle = go.AddComponent<ParticleForPool>();
        // The pool entry's particle list is just the one system on the same object.
        particle.particles = new[] { system };
        Engine.MakePrefab(go);
        return particle;
    }

    /// <summary>The player (swipe input, shooting, state) or an enemy (AI input).</summary>
    static BallHolderController BuildPlayer(string name, SnowBall snowBall, bool isPlayer)
    {
        var go = Go(name);
        // Player and enemy share the "Player" tag. Only the components added below set them apart.
        go.tag = "Player";
        var body = go.AddComponent<Rigidbody>();
        // Drag 1.5 slows a pushed holder down, and frozen rotation keeps it upright when it is
        // hit.
        body.drag = 1.5f;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        var collider = go.AddComponent<SphereCollider>();
        collider.radius = 0.5f;
        // A body of radius 0.5 centred at y = 0.5 rests with its bottom on the ground top at y =
        // 0. Its front is at z = 0.5, so a ball at the hold point (z = 1.1) starts 0.6 in front of
        // it.
        collider.center = new Vector3(0, 0.5f, 0);
        var holdPos = Go("SnowBallHoldPos", go.transform, new Vector3(0, 0, 1.1f));

        var arm = Go("RescueArm", go.transform);
        var rescue = arm.AddComponent<RescueArm>();
        Set(rescue, "animator", arm.AddComponent<Animator>());
        // The arm's animator and position constraint sit on the arm object itself. Arm1 and Arm2
        // are empty children.
        Set(rescue, "playerConstraint", arm.AddComponent<PositionConstraint>());
        Set(rescue, "arm1", Go("Arm1", arm.transform).transform);
        Set(rescue, "arm2", Go("Arm2", arm.transform).transform);

        // Typed as the ISnowBallInput interface, so the holder's input field takes either
        // component.
        ISnowBallInput input = isPlayer ? go.AddComponent<SwipeController>() : go.AddComponent<AIInputWrapper>();
        var holder = go.AddComponent<BallHolderController>();
        Set(holder, "MoveSensitivity", 0.1f);
        Set(holder, "RotateSensitivity", 0.3f);
        Set(holder, "DefScale", 1f);
        Set(holder, "snowBallPrefab", snowBall);
        Set(holder, "snowBallHoldPos", holdPos);
        Set(holder, "input", input);
        Set(holder, "RescueObject", rescue);
        // Only the player gets shooting and the state controller. The rest of the wiring is the
        // same for both.
        if (isPlayer)
        {
            Set(go.AddComponent<ShootController>(), "player", holder);
            go.AddComponent<PlayerStateController>();
        }
        return holder;
    }

    /// <summary>
    /// The arena: a 30 x 30 ground box with its top at y = 0 and two walls (both on layer
    /// "FieldCollider"), spawn points on a circle, and the DeadArea trigger below and around it.
    /// </summary>
    static Field BuildField()
    {
        // The ground and both walls go on this layer. The spawn points and DeadArea stay on the
        // default layer.
        int fieldLayer = LayerMask.NameToLayer("FieldCollider");
        var root = Go("Field");
        var field = root.AddComponent<Field>();

        // Centre y = -0.5 with height 1 puts the top face at y = 0, where the holders' colliders
        // rest.
        var ground = Go("Ground", root.transform, new Vector3(0, -0.5f, 0));
        ground.layer = fieldLayer;
        var groundBox = ground.AddComponent<BoxCollider>();
        groundBox.size = new Vector3(30, 1, 30);
        Set(field, "ground", groundBox);

        // Two low walls on the field; its edges stay open, so a player can be pushed or roll off.
        var walls = new[]
        {
            (new Vector3(0, 0.75f, 5), new Vector3(4, 1.5f, 1)),
            (new Vector3(0, 0.75f, -5), new Vector3(4, 1.5f, 1)),
        };
        for (int i = 0; i < walls.Length; i++)
        {
            var wall = Go("Wall" + i, root.transform, walls[i].Item1);
            wall.layer = fieldLayer;
            wall.AddComponent<BoxCollider>().size = walls[i].Item2;
        }

        var points = new Transform[8];
        for (int i = 0; i < points.Length; i++)
        {
            // Eight points, 45 degrees apart, on a circle of radius 9: i = 0 gives (0, 0, 9), i =
            // 2 gives (9, 0, 0). All of them lie well inside the ground's 15-unit half-width.
            float angle = i * Mathf.PI * 2 / points.Length;
            points[i] = Go("SpawnPoint" + i, root.transform, new Vector3(Mathf.Sin(angle) * 9, 0, Mathf.Cos(angle) * 9)).transform;
        }
        Set(field, "spawnPoints", points);

        var dead = Go("DeadArea", root.transform, new Vector3(0, -10, 0));
        dead.tag = "DeadArea";
        var deadBox = dead.AddComponent<BoxCollider>();
        deadBox.isTrigger = true;
        // Centred at y = -10 and 12 high, the trigger spans y = -16 to -4 and is 4000 wide.
        // Anything that falls off the field meets it about 4 below the ground.
        deadBox.size = new Vector3(4000, 12, 4000);
        return field;
    }

    static void BuildLighting(LightingController lighting)
    {
        // The light is a Sun child of the lighting controller. The two materials are blank ones it
        // is given to recolour.
        Set(lighting, "Light", Add<Light>("Sun", lighting.transform));
        Set(lighting, "LPWater", BlankMaterial("LPWater"));
        Set(lighting, "WheelTrail", BlankMaterial("WheelTrail"));
        var times = new[]
        {
            ("Day", new Color(1f, 0.96f, 0.9f), new Color(0.3f, 0.6f, 0.9f)),
            ("Evening", new Color(1f, 0.6f, 0.4f), new Color(0.5f, 0.4f, 0.6f)),
            ("Night", new Color(0.5f, 0.6f, 0.9f), new Color(0.1f, 0.15f, 0.3f)),
        };
        // Three settings, Day, Evening and Night, each stored in the controller's member of the
        // same name and each with its own scenery object.
        foreach (var (name, sun, sea) in times)
        {
            var set = New(typeof(LightingController), "LightSetting");
            Set(set, "MiscObjecs", Go(name + "Scenery", lighting.transform));
            Set(set, "SunColor", sun);
            Set(set, "SeaColor", sea);
            // Ambient is the sun colour halved in every channel, alpha included: Day (1, 0.96,
            // 0.9) gives (0.5, 0.48, 0.45) with alpha 0.5.
            Set(set, "Ambient", sun * 0.5f);
            Set(set, "WheelTrailColor", Color.white);
            Set(lighting, name, set);
        }
    }

    static object CameraSetting(Vector3 position, Vector3 rotation, float fieldOfView)
    {
        // A setting object holds a position, a rotation in degrees and a field of view, and the
        // result is typed object. It is only passed on to Set.
        var setting = New(typeof(CameraState), "CameraSetting");
        Set(setting, "position", position);
        Set(setting, "rotation", rotation);
        Set(setting, "FieldOfView", fieldOfView);
        return setting;
    }

    // ------------------------------------------------------------------ UI

    static Button Button(string name, Transform parent, string label = null)
    {
        var go = Go(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // With no label, the button has no Text child. Purchase buttons, toggles and several panel
        // buttons are built this way.
        if (label != null)
        {
            Add<Text>(name + "Label", go.transform).text = label;
        }
        return button;
    }

    static PurchaseButton PurchaseButton(string name, Transform parent)
    {
        var button = Button(name, parent);
        var purchase = button.gameObject.AddComponent<PurchaseButton>();
        // The purchase component and the Button it drives share one GameObject.
        purchase._button = button;
        return purchase;
    }

    static T Panel<T>(string name, Transform parent) where T : Component
    {
        return Add<T>(name, parent);
    }

    static void BuildPanels(Transform ui)
    {
        var matching = Panel<MatchingUI>("MatchingUI", ui);
        // The cards side by side, so the players that they hold don't touch one another.
        var cards = Add<GridLayoutGroup>("matchingPlayersBase", matching.transform);
        ((RectTransform)cards.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, 400);
        cards.cellSize = new Vector2(200, 300);
        Set(matching, "matchingPlayersBase", cards.transform);
        var card = Go("MatchingPlayerCard");
        card.AddComponent<RectTransform>();
        Add<Image>("RankIcon", card.transform);
        Engine.MakePrefab(card);
        // The card and the joined-name text are prefabs. The panel only holds templates of them.
        Set(matching, "matchingPlayerObj", card.transform);
        var joined = Add<Text>("JoinedPlayerName");
        Engine.MakePrefab(joined.gameObject);
        Set(matching, "joinedPlayerNameText", joined);
        Fill(matching);

        var inGame = Panel<InGameUI>("InGameUI", ui);
        Fill(inGame);

        Fill(Panel<CountDownUI>("CountDownUI", ui));
        Fill(Panel<SuccessUI>("SuccessUI", ui));

        var result = Panel<ResultUI>("ResultUI", ui);
        Set(result, "orderColor", new[] { new Color(1f, 0.8f, 0.2f), new Color(0.8f, 0.8f, 0.85f), new Color(0.8f, 0.5f, 0.3f), Color.white });
        Fill(result);
        // Each label is moved under its button. The buttons named here must hold objects after
        // Fill, or the cast and transform access throw.
        Labels(result, "textContinueButton", "ContinueButton", "textFreeRouletteButton", "RewardRouletteButton",
            "textRewardLifeSaverButton", "RewardGetLifeSaverButton");
        // Read back after Fill, cast to Button and wired to the continue handler. The double-exp
        // button is created here instead.
        var continueButton = (Button)Get(result, "ContinueButton");
        continueButton.onClick.AddListener(result.OnClickContinueButton);
        Button("DoubleExpButton", result.transform, "x2 Exp").onClick.AddListener(result.OnClickDoubleExpButton);

        var roulette = Panel<RouletteUI>("RouletteUI", ui);
        var part = Go("RoulettePart");
        var partComponent = part.AddComponent<RoulettePart>();
        Fill(partComponent);
        Engine.MakePrefab(part);
        // The four probabilities add up to 1.0 (0.3 + 0.4 + 0.2 + 0.1). The three exp rewards
        // differ only in multiplier and sub-text.
        Set(roulette, "rewards", new[]
        {
            Reward(0.3f, "common.lifesaver", "+1", partComponent, roulette.RewardOfAddLife),
            Reward(0.4f, "common.exp", "x2", partComponent, () => roulette.RewardOfAddExp(2)),
            Reward(0.2f, "common.exp", "x3", partComponent, () => roulette.RewardOfAddExp(3)),
            Reward(0.1f, "common.exp", "x5", partComponent, () => roulette.RewardOfAddExp(5)),
        });
        // A single reward with probability 1, the life saver.
        Set(roulette, "rewardsForTest", new[] { Reward(1f, "common.lifesaver", "+1", partComponent, roulette.RewardOfAddLife) });
        Fill(roulette);
        Labels(roulette, "textStartSpinButton", "StartSpinButton", "textReSpinButton", "ReSpinButton", "textNoThanksButton", "EndButton");

        var skin = Panel<SkinUI>("SkinUI", ui);
        var skinButton = Go("SkinSelectButton");
        Go("NewSkinIcon", skinButton.transform);
        Add<Image>("PremiumRibbon", skinButton.transform);
        Engine.MakePrefab(skinButton);
        Set(skin, "SkinSelectButtonPrefab", skinButton.transform);
        // Built with no parent, then turned into a prefab that SkinUI receives as its
        // EffectButton.
        var colorButton = Button("ColorSelectButton", null);
        Fill(colorButton.gameObject.AddComponent<EffectButton>());
        Engine.MakePrefab(colorButton.gameObject);
        Set(skin, "ColorSelectButtonPrefab", colorButton.GetComponent<EffectButton>());
        Set(skin, "SelectSkinButton", Button("SelectSkinButton", skin.transform));
        // The skin pages scroll sideways only: a view one screen wide over a row of one page per
        // skin, so a drag of one page's width turns one page.
        var snap = Add<ScrollSnap>("scrollSnap", skin.transform);
        snap.vertical = false;
        ((RectTransform)snap.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, 800);
        snap.content = Go("SkinSelectorBase", snap.transform).AddComponent<RectTransform>();
        // The content is one screen width per skin, 32 widths in all: on a 1080-wide screen that
        // is 34 560 wide.
        snap.content.sizeDelta = new Vector2(UnityEngine.Screen.width * CharacterSkins.Length, 800);
        Set(skin, "scrollSnap", snap);
        Set(skin, "SkinSelectorBase", snap.content.transform);
        Fill(skin);
        Labels(skin, "textSelectButton", "SelectSkinButton", "textOpenVipButton", "OpenVipButton");
        ((Button)Get(skin, "SelectSkinButton")).onClick.AddListener(skin.OnClickSelectSekinButton);
        Button("SkinCancelButton", skin.transform, "Back").onClick.AddListener(skin.OnClickCancelButton);

        var useSkin = Panel<UseSkinPopup>("UseSkinPopup", ui);
        Set(useSkin, "useButton", Button("UseSkinButton", useSkin.transform));
        Set(useSkin, "closeButton", Button("UseSkinCloseButton", useSkin.transform));
        Fill(useSkin);
        Labels(useSkin, "textUseButton", "useButton", "textCloseButton", "closeButton");

        var settingUI = Panel<SettingUI>("SettingUI", ui);
        Set(settingUI, "BackButton", Button("SettingBackButton", settingUI.transform));
        Set(settingUI, "VibrationButton", Toggle("VibrationButton", settingUI.transform));
        Set(settingUI, "musicButton", Toggle("MusicButton", settingUI.transform));
        Set(settingUI, "BatterySaverButton", Toggle("BatterySaverButton", settingUI.transform));
        var tab = Add<ButtonTabController>("LanguageTab", settingUI.transform);
        // Three language toggles, each built like the settings toggles with On and Off children.
        Set(tab, "buttons", new List<EffectButtonToggle>
        {
            Toggle("LanguageEnglish", tab.transform), Toggle("LanguageJapanese", tab.transform), Toggle("LanguageChinese", tab.transform),
        });
        Set(settingUI, "LanguageTab", tab);
        Fill(settingUI);

        var statistics = Panel<StatisticsUI>("StatisticsUI", ui);
        Set(statistics, "BackButton", Button("StatisticsBackButton", statistics.transform));
        Fill(statistics);

        var tournamentUI = Panel<TournamentUI>("TournamentUI", ui);
        Set(tournamentUI, "StartButton", Button("TournamentStartButton", tournamentUI.transform));
        Set(tournamentUI, "ReStartButton", Button("TournamentReStartButton", tournamentUI.transform));
        Set(tournamentUI, "CloseButton", Button("TournamentCloseButton", tournamentUI.transform));
        var claim = Button("TournamentClaimButton", tournamentUI.transform);
        var claimEffect = claim.gameObject.AddComponent<EffectButton>();
        Fill(claimEffect);
        Set(tournamentUI, "GetRewardButton", claimEffect);
        // There is one panel and one checker per round, but one arrow less, one between each pair
        // of neighbouring round panels.
        Set(tournamentUI, "RoundPanels", Images("RoundPanel", TournamentManager.RoundCount, tournamentUI.transform));
        Set(tournamentUI, "RoundArrows", Images("RoundArrow", TournamentManager.RoundCount - 1, tournamentUI.transform));
        Set(tournamentUI, "RoundCheckers", Images("RoundChecker", TournamentManager.RoundCount, tournamentUI.transform));
        Set(tournamentUI, "DisablePanelColor", new Color(0.5f, 0.5f, 0.5f));
        Set(tournamentUI, "ActiveArrowColor", new Color(1f, 0.8f, 0.2f));
        Set(tournamentUI, "ActivePanelColor", new Color(0.3f, 0.7f, 1f));
        Set(tournamentUI, "ClearedPanelColor", new Color(0.3f, 0.9f, 0.4f));
        Set(tournamentUI, "ClearedFinalPanelColor", new Color(1f, 0.8f, 0.2f));
        Set(tournamentUI, "ActiveClaimButtonColorBase", new Color(1f, 0.6f, 0.1f));
        Set(tournamentUI, "ActiveClaimButtonColorCap", new Color(1f, 0.8f, 0.2f));
        Set(tournamentUI, "DisableClaimButtonColorBase", new Color(0.4f, 0.4f, 0.4f));
        Set(tournamentUI, "DisableClaimButtonColorCap", new Color(0.6f, 0.6f, 0.6f));
        Fill(tournamentUI);
        Labels(tournamentUI, "textStartButton", "StartButton", "textReStartButton", "ReStartButton", "textCloseButton", "CloseButton",
            "textClaim", "GetRewardButton");

        var rankUp = Panel<RankUpPopup>("RankUpPopup", ui);
        Fill(rankUp);
        var rankUpClose = Button("RankUpCloseButton", rankUp.transform);
        rankUpClose.onClick.AddListener(rankUp.OnClickCloseRankUp);
        ((Text)Get(rankUp, "textCloseButton")).transform.SetParent(rankUpClose.transform, false);

        Fill(Panel<RankGauge>("RankGauge", ui));

        // Blank sprites named rank0 to rank35, one per array slot.
        var icons = new Sprite[36];
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = Blank("rank" + i);
        }
        Set(Panel<RankIcons>("RankIcons", ui), "rankIcons", icons);

        Fill(Panel<ActivePopup>("ActivePopup", ui));
    }

    /// <summary>Puts each label (a Text field) under the button (a field) it labels, so it shows and hides with it.</summary>
    static void Labels(Component panel, params string[] labelAndButton)
    {
        // The names come in label-then-button pairs. An odd count makes the last labelAndButton[i
        // + 1] throw IndexOutOfRangeException.
        for (int i = 0; i < labelAndButton.Length; i += 2)
        {
            ((Component)Get(panel, labelAndButton[i])).transform.SetParent(((Component)Get(panel, labelAndButton[i + 1])).transform, false);
        }
    }

    static EffectButtonToggle Toggle(string name, Transform parent)
    {
        var button = Button(name, parent);
        var toggle = button.gameObject.AddComponent<EffectButtonToggle>();
        // The On and Off children are empty objects under the button. The toggle is given both.
        Set(toggle, "onContents", Go("On", button.transform));
        Set(toggle, "offContents", Go("Off", button.transform));
        return toggle;
    }

    static Image[] Images(string name, int count, Transform parent)
    {
        var images = new Image[count];
        // The children are named name0, name1 and so on. A count of 0 gives an empty array with no
        // children.
        for (int i = 0; i < count; i++)
        {
            images[i] = Add<Image>(name + i, parent);
        }
        return images;
    }

    static RouletteUI.RewardData Reward(float probability, string text, string subText, RoulettePart part, UnityEngine.Events.UnityAction action)
    {
        // The icon is a blank sprite named after the reward's text, so the three exp rewards get
        // sprites with the same name. All rewards share one part prefab.
        var reward = new RouletteUI.RewardData
        {
            probability = probability,
            text = text,
            subText = subText,
            icon = Blank(text),
            baseColor = new Color(0.3f, 0.6f, 1f),
            textColor = Color.white,
            PartBasePrefab = part,
            action = new UnityEngine.Events.UnityEvent(),
        };
        // Each reward gets its own UnityEvent, and the given action is its only listener.
        reward.action.AddListener(action);
        return reward;
    }

    static void BuildTitle(GameObject title)
    {
        var logo = Button("TitleLogoButton", title.transform);
        // The logo gets a 2D body whose simulation is off from the start.
        logo.gameObject.AddComponent<Rigidbody2D>().simulated = false;
        var cross = Go("CrossPromotion", title.transform);
        var video = Go("CrossPromotionVideo", cross.transform);
        video.AddComponent<RawImage>();
        video.AddComponent<VideoPlayer>();
        var adPlayer = cross.AddComponent<CrossPromotionAdPlayer>();
        Set(adPlayer, "crossPromotionAdButton", Button("CrossPromotionAdButton", cross.transform));
        Set(adPlayer, "uiVideoPlayer", video.AddComponent<UIVideoPlayer>());
        Set(adPlayer, "adTitle", Add<Text>("CrossPromotionTitle", cross.transform));
        Set(adPlayer, "canvasGroup", cross.AddComponent<CanvasGroup>());
        // The input field's text component is a Text child created for it, without which the field
        // would have nowhere to show the name.
        var nameField = Add<InputField>("PlayerNameField", title.transform);
        nameField.textComponent = Add<Text>("PlayerNameText", nameField.transform);
        var play = Button("PlayButton", title.transform);
        var skin = Button("SkinButton", title.transform);

        var titleUI = title.AddComponent<TitleUI>();
        Set(titleUI, "TitleLogoButton", logo);
        Set(titleUI, "CrossPromoVideo", adPlayer);
        Set(titleUI, "PlayerNameField", nameField);
        // The hidden-button skin comes from skinData, so BuildSkins has to have run, as it does at
        // the start of Build.
        Set(titleUI, "NinjaSkinData", skinData["findHiddenButton"]);
        // Found by name under the title, which is where Build created it. Without it, .gameObject
        // below throws NullReferenceException.
        var vipBase = title.transform.Find("VipUIBase");
        Set(titleUI, "VipUIBase", vipBase.gameObject);
        // Nine texts are created under VipUIBase and assigned to TitleUI members of the same
        // names.
        foreach (var text in new[] { "textVipStartButton", "textVipCloseButton", "vipTitle", "vipTitle2", "vipText1", "vipText2", "vipText3", "vipDesc", "vipTextPrice" })
        {
            Set(titleUI, text, Add<Text>(text, vipBase));
        }
        foreach (var button in new[] { "VipCloseButton", "TermsOfUseButton", "PrivacyPolicyButon" })
        {
            Set(titleUI, button, Button(button, vipBase));
        }
        // Like VipUIBase, found by the name Build gave it earlier.
        Set(titleUI, "NoAdsButton", title.transform.Find("NoAdsButton").gameObject);
        Set(titleUI, "textStartButton", Add<Text>("textStartButton", play.transform));
        Set(titleUI, "textSkinButton", Add<Text>("textSkinButton", skin.transform));
        Fill(titleUI);
        // textGetLifeSaver and PreviousRewardButton are not Set here, so they must hold objects
        // after Fill.
        Labels(titleUI, "textGetLifeSaver", "PreviousRewardButton", "textVipCloseButton", "VipCloseButton");
        ((Text)Get(titleUI, "textVipStartButton")).transform.SetParent(vipBase.Find("VipPurchaseButton"), false);
        play.onClick.AddListener(titleUI.OnClickStartButton);
        skin.onClick.AddListener(titleUI.OnClickSkinButton);
        // The edited string is dropped. TitleUI.OnChangedName takes no argument.
        nameField.onEndEdit.AddListener(_ => titleUI.OnChangedName());
    }
}

using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GameAction = global::Action;

/// <summary>What the gameplay job tests share: a game started in a level through the host, the HUD's
/// paths, and the building blocks of what a designer would have placed in a level (objects with the
/// children, fields, layers and tags the game's components look up). Build inside Engine.Build.</summary>
public static class Arrange
{
    public const string Hud = "UI_Manager/HUD/";
    public const string Left = Hud + "AnchorLL/ButtonLeft", Right = Hud + "AnchorLL/ButtonRight";
    public const string A = Hud + "AnchorLR/ButtonA", B = Hud + "AnchorLR/ButtonB";
    public const string Slot = Hud + "AnchorLC/Inventory/InventoryButton";
    /// <summary>The player's centre standing on the level's ground (top at y 0, player 1.6 high).</summary>
    public const float StandY = 0.8f;

    /// <summary>A fresh game whose progress says currentLevel, run through the logo until StartLevel.</summary>
    public static PlayerControl StartLevel(int currentLevel, string prefs = "")
    {
        TestGame.Fresh(file => File.WriteAllText(file, "currentLevel\t" + currentLevel + "\n" + prefs));
        TestGame.Run(14f);
        return LevelLogic.instance.player;
    }

    /// <summary>A root object at (x, y).</summary>
    public static GameObject Node(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A child at a local position, on its parent's layer.</summary>
    public static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.layer = parent.gameObject.layer;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A child holding a T (an AudioSource, a ParticleSystem, a tk2dSprite...).</summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    /// <summary>A box collider of the given size, a trigger or solid.</summary>
    public static BoxCollider2D Box(GameObject go, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    /// <summary>A trigger box of type T for the player, 3 high on the ground at x, laid out as the host's
    /// level lays its own (Ignore Raycast, so the player's ground probes pass through it).</summary>
    public static T Trigger<T>(string name, float x, float width) where T : BaseTrigger
    {
        GameObject go = Node(name, x, 1.5f);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        go.AddComponent<tk2dSprite>();
        T trigger = go.AddComponent<T>();
        Box(go, width, 3f, true);
        Tags(trigger, "Player");
        return trigger;
    }

    /// <summary>A trigger's _tagMask.</summary>
    public static void Tags(BaseTrigger trigger, params string[] tags)
    {
        LevelScene.Set(trigger, "_tagMask", new BaseTrigger.Tags { tags = new List<string>(tags) });
    }

    /// <summary>A static block on the Ground layer.</summary>
    public static GameObject Block(string name, float x, float y, float width, float height)
    {
        GameObject go = Node(name, x, y);
        go.layer = LayerMask.NameToLayer("Ground");
        Box(go, width, height, false);
        return go;
    }

    /// <summary>A turret on the ground at x, its barrel facing right (entered with A, aimed with Left and
    /// Right, fired with B), with its bullets inactive two levels below it (Turret/Bullets/Bullet{i});
    /// the level's turrets are this one.</summary>
    public static Turret Turret(float x, int bullets = 1)
    {
        Turret turret = Trigger<Turret>("Turret", x, 2f);
        Transform t = turret.transform;
        Set(turret, "shootClip", new AudioClip("shot", 0.2f));
        turret.gameObject.AddComponent<AudioSource>();
        Child(t, "AnimatedSprite");
        Transform body = Child(t, "turret", 0f, -1f).transform;
        body.localScale = new Vector3(-1f, 1f, 1f);
        Child<tk2dSprite>(body, "TurretSprite");
        Child<ParticleSystem>(body, "ShellParticles");
        Child<tk2dSprite>(body, "DuloSprite");
        Child(body, "BulletSpawnPoint", -1.5f, 0f);
        Child<tk2dSprite>(body, "FireSprite").gameObject.AddComponent<tk2dSpriteAnimator>();
        Transform pool = Child(t, "Bullets").transform;
        turret.bulletsArray = new TurretBullet[bullets];
        for (int i = 0; i < bullets; i++)
        {
            GameObject bullet = Child(pool, "Bullet" + i);
            bullet.layer = 0;
            bullet.AddComponent<Rigidbody2D>();
            Box(bullet, 0.3f, 0.1f, false);
            bullet.AddComponent<tk2dSprite>();
            Child<tk2dSprite>(bullet.transform, "HitAnimation").gameObject.AddComponent<tk2dSpriteAnimator>().gameObject.SetActive(false);
            turret.bulletsArray[i] = bullet.AddComponent<TurretBullet>();
            bullet.SetActive(false);
        }
        LevelLogic.instance.turrets = new[] { turret };
        return turret;
    }

    /// <summary>A CheckPoint at x with its animated light.</summary>
    public static CheckPoint CheckPoint(float x)
    {
        CheckPoint checkPoint = Trigger<CheckPoint>("CheckPoint", x, 1f);
        Child<tk2dSprite>(checkPoint.transform, "AnimatedSprite").gameObject.AddComponent<tk2dSpriteAnimator>();
        return checkPoint;
    }

    /// <summary>An action calling method on target, as the inspector's action list holds it.</summary>
    public static GameAction Call(MonoBehaviour target, string method)
    {
        return new GameAction { type = DelegateType.Method, target = target, method = method };
    }

    /// <summary>Sets an inspector field (private ones too) and returns the component.</summary>
    public static T Set<T>(T component, string field, object value)
    {
        LevelScene.Set(component, field, value);
        return component;
    }
}

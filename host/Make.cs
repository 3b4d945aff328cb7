// The host program doing Unity's part: scenes as the editor would have made them (object and asset helpers).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Builds GameObjects, components, blank assets and level geometry in code, and sets serialized
/// fields by reflection.
/// </summary>
public static class Make
{
    /// <summary>
    /// DeclaredOnly together with the base-type walk in Field also finds private fields declared in
    /// base classes, which a single GetField on the derived type would not return.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static FieldInfo Field(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            // Also accepts the backing field of an auto-property, so Set and Get can reach
            // properties as well; the nearest class that declares the name wins.
            var f = t.GetField(name, Any) ?? t.GetField("<" + name + ">k__BackingField", Any);
            if (f != null) return f;
        }
        return null;
    }

    // the inspector: sets a serialized field of any access
    public static T Set<T>(this T o, string name, object value)
    {
        // An unknown field throws at once, so a wrong name stops the scene build instead of
        // leaving the value unset.
        var f = Field(o.GetType(), name) ?? throw new MissingFieldException(o.GetType().Name, name);
        // Primitive targets are converted, so an int literal fits a float field: Set("maxLevels",
        // 5) and Set("reloadTime", 1f) both work. Strings, sprites and lists are stored as given,
        // and SetValue throws when the type does not fit.
        if (value is IConvertible && f.FieldType.IsPrimitive) value = Convert.ChangeType(value, f.FieldType);
        f.SetValue(o, value);
        // Returns the same object with its static type, so calls chain and a chain can end in
        // .gameObject or in another field.
        return o;
    }

    /// <summary>
    /// Gives null for a null object or an unknown field, so callers can test the result with is or
    /// ?. instead of catching an exception.
    /// </summary>
    public static object Get(object o, string name) => o == null ? null : Field(o.GetType(), name)?.GetValue(o);

    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        // The position is set after parenting, so x and y are relative to the parent when there is
        // one and are world coordinates otherwise; z is always 0.
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        return go;
    }

    public static GameObject Inactive(this GameObject go) { go.SetActive(false); return go; }

    /// <summary>
    /// A blank 16x16 texture that only its name tells apart.
    /// </summary>
    public static Texture2D Tex(string name) => new Texture2D(16, 16) { name = name };

    /// <summary>
    /// The sprite covers the whole texture, with its pivot at the centre.
    /// </summary>
    public static Sprite Spr(string name) => Sprite.Create(Tex(name), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// A mono clip at 44100 samples per second: 0.5 s gives 22050 samples and 60 s gives 2646000.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    public static Tile Tile(string name) => new Tile { name = name };

    // a visible object: sprite and animator
    public static GameObject Vis(string name, Transform parent = null, float x = 0, float y = 0, string tag = null)
    {
        var go = Go(name, parent, x, y, tag);
        // Every visible object gets its own sprite, named after the object.
        go.AddComponent<SpriteRenderer>().sprite = Spr(name);
        go.AddComponent<Animator>();
        return go;
    }

    public static GameObject Prefab(string name)
    {
        // Engine.Prefab supplies the object; it gets the same sprite and Animator that Vis gives
        // scene objects.
        var p = Engine.Prefab(name);
        p.AddComponent<SpriteRenderer>().sprite = Spr(name);
        p.AddComponent<Animator>();
        return p;
    }

    public static GameObject Copy(GameObject prefab, Transform parent)
    {
        var go = UnityEngine.Object.Instantiate(prefab);
        go.transform.SetParent(parent);
        // The copy sits at its new parent's origin, whatever position the prefab had.
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// Rotation is frozen by default; bullets and debris pass None so that they can spin.
    /// </summary>
    public static Rigidbody2D Body(GameObject go, float drag = 0, RigidbodyConstraints2D c = RigidbodyConstraints2D.FreezeRotation)
    {
        var rb = go.AddComponent<Rigidbody2D>();
        rb.drag = drag;
        rb.constraints = c;
        return rb;
    }

    public static CircleCollider2D Circle(GameObject go, float r, bool trigger = false)
    {
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = r;
        c.isTrigger = trigger;
        return c;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        var c = go.AddComponent<BoxCollider2D>();
        c.size = new Vector2(w, h);
        c.isTrigger = trigger;
        return c;
    }

    // ---- level geometry: cells are 1x1, cell (x, y) covers [x, x+1) x [y, y+1)
    public static void Fill(Tilemap map, int x0, int y0, int x1, int y1, Tile tile)
    {
        // Half-open ranges: Fill(map, 0, 0, 3, 2, t) sets six cells, x 0 to 2 and y 0 to 1;
        // nothing is set when x1 <= x0 or y1 <= y0.
        for (int x = x0; x < x1; x++)
            for (int y = y0; y < y1; y++)
                map.SetTile(new Vector3Int(x, y, 0), tile);
    }

    public static void Wall(Transform parent, float x0, float y0, float x1, float y1)
    {
        // Empty or inverted rectangles make no wall, so Side produces nothing for a zero-length
        // run, such as one where a gap starts exactly at lo.
        if (x1 <= x0 || y1 <= y0) return;
        // A box centred on the rectangle and tagged Map: Wall(p, 12, -3, 24, -2) gives a 12 by 1
        // box centred at (18, -2.5).
        Box(Go("Wall", parent, (x0 + x1) / 2, (y0 + y1) / 2, "Map"), x1 - x0, y1 - y0);
    }

    // a room's floor [x0,x1)x[y0,y1) and the walls around it, with openings like "E-1,1" (east side, y -1 to 1) that get floor
    public static void Ring(Transform parent, Tilemap map, Tile tile, int x0, int y0, int x1, int y1, params string[] gaps)
    {
        Fill(map, x0, y0, x1, y1, tile);
        // The south and north walls span x0-1 to x1+1 so that they cover the corners; the west and
        // east walls then span only y0 to y1.
        Side(parent, map, tile, 'S', x0 - 1, x1 + 1, y0 - 1, gaps);
        Side(parent, map, tile, 'N', x0 - 1, x1 + 1, y1, gaps);
        Side(parent, map, tile, 'W', y0, y1, x0 - 1, gaps);
        Side(parent, map, tile, 'E', y0, y1, x1, gaps);
    }

    static void Side(Transform parent, Tilemap map, Tile tile, char side, int lo, int hi, int at, string[] gaps)
    {
        // For S and N, lo, hi and the gap bounds are x values and at is the wall row; for W and E
        // they are y values and at is the wall column.
        bool across = side == 'S' || side == 'N';
        int cur = lo;
        // Each gap closes the wall run from cur up to its start, floors its own cells and moves
        // cur to its end, so gaps on one side need to come in increasing order.
        foreach (var g in gaps)
        {
            // Gaps for other sides are skipped; after the side letter comes "a,b", and a malformed
            // gap makes int.Parse throw.
            if (g[0] != side) continue;
            var ab = g.Substring(1).Split(',');
            int a = int.Parse(ab[0]), b = int.Parse(ab[1]);
            Segment(parent, across, cur, a, at);
            // Gap cells are half-open: for "E-1,1" on a room with x1 = 5, Wall(5,-3,6,-1) is
            // built, cells (5,-1) and (5,0) get floor, and the last run gives Wall(5,1,6,3).
            for (int i = a; i < b; i++) map.SetTile(across ? new Vector3Int(i, at, 0) : new Vector3Int(at, i, 0), tile);
            cur = b;
        }
        Segment(parent, across, cur, hi, at);
    }

    static void Segment(Transform parent, bool across, int a, int b, int at)
    {
        // Every wall is one cell thick, on row or column at.
        if (across) Wall(parent, a, at, b, at + 1);
        else Wall(parent, at, a, at + 1, b);
    }

    // a corridor's floor (a "Corridor" map under the wall layer) with walls along its sides (east-west unless vertical)
    public static void Hall(Transform parent, Tilemap map, Tile tile, int x0, int y0, int x1, int y1, bool vertical = false)
    {
        Fill(map, x0, y0, x1, y1, tile);
        // The same cells also get the wall tile on the Tilemap of the map's parent, so map has to
        // sit under a Tilemap object, as Corridor sits under Walls in Scenes.
        Fill(map.transform.parent.GetComponent<Tilemap>(), x0, y0, x1, y1, Kit.wall);
        // Only the long sides get walls; the ends stay open to meet room gaps. Hall(6,-1,8,1)
        // floors x 6 to 7 and builds walls along y = -2 and y = 1.
        if (!vertical) { Wall(parent, x0, y0 - 1, x1, y0); Wall(parent, x0, y1, x1, y1 + 1); }
        else { Wall(parent, x0 - 1, y0, x0, y1); Wall(parent, x1, y0, x1 + 1, y1); }
    }

    public static Tilemap Map(string name, Transform parent, Tile tile = null, int x0 = 0, int y0 = 0, int x1 = 0, int y1 = 0)
    {
        var map = Go(name, parent).AddComponent<Tilemap>();
        // Without a tile the map stays empty, as for Floor, Walls and Corridor.
        if (tile != null) Fill(map, x0, y0, x1, y1, tile);
        return map;
    }

    // ---- UI
    public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float w = 160, float h = 30)
    {
        var go = Go(name, parent);
        var rt = go.GetComponent<RectTransform>();
        // The position is anchored relative to the parent rect; the default size is 160 by 30.
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    public static Text Txt(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        var t = Ui(name, parent, x, y).AddComponent<Text>();
        t.text = text;
        // Uses Kit.font, so Kit.Load has to run before any text is made.
        t.font = Kit.font;
        return t;
    }

    public static Image Img(string name, Transform parent, float x = 0, float y = 0, float w = 160, float h = 30)
    {
        var i = Ui(name, parent, x, y, w, h).AddComponent<Image>();
        i.sprite = Spr(name);
        return i;
    }

    public static Button Btn(string name, Transform parent, float x, float y, params UnityAction[] onClick)
    {
        var go = Img(name, parent, x, y).gameObject;
        var b = go.AddComponent<Button>();
        // The label drops " Button", so "Start Button" shows "Start"; the label object is named
        // Text.
        Txt("Text", go.transform, name.Replace(" Button", ""));
        // Listeners are added in the given order, so the click sound action passed first runs
        // before the action that follows it.
        foreach (var a in onClick) b.onClick.AddListener(a);
        return b;
    }

    /// <summary>
    /// The action turns on on first and then turns off off, which switches between two panels.
    /// </summary>
    public static UnityAction Show(GameObject on, GameObject off) => () => { on.SetActive(true); off.SetActive(false); };
}

// the editor's event trigger: what runs when the pointer enters or leaves the object
public class PointerEvents : MonoBehaviour
{
    /// <summary>
    /// Both events are created with the object, so listeners can be added and Commands.Hover can
    /// invoke them without null checks.
    /// </summary>
    public UnityEvent enter = new UnityEvent(), exit = new UnityEvent();
}

// the project's assets: blank sprites, clips, tiles, a font, and the prefabs
public static class Kit
{
    /// <summary>
    /// All of these are null until Load runs.
    /// </summary>
    public static Font font;
    public static Tile floor, wall, minimap, exitMinimap, exit;
    public static GameObject bullet, enemyBullet, shotgunBullet, explBullet, pistol, upgrade, hitEffect, explosion,
        spawn, dodge, blink, echo, reEcho, reverseBlink, shockwave, alert, blaster, upgradeEffect, fullHeart, halfHeart, emptyHeart;
    public static GameObject[] soot, debris;

    // made again in every scene build (Engine.Reset forgets prefabs)
    public static void Load()
    {
        // Order matters: hitEffect, explosion and soot exist before Bullet uses them, explBullet
        // and blaster exist before Weapon, and font exists before the DODGE text.
        font = new Font();
        floor = Make.Tile("floor");
        wall = Make.Tile("walls");
        minimap = Make.Tile("minimap");
        exitMinimap = Make.Tile("exitMinimap");
        exit = Make.Tile("exitStairs");
        hitEffect = Make.Prefab("HitEffect");
        explosion = Make.Prefab("Explosion");
        spawn = Make.Prefab("SpawnEffect");
        blink = Make.Prefab("BlinkEffect");
        echo = Make.Prefab("EchoEffect");
        reEcho = Make.Prefab("ReEchoEffect");
        reverseBlink = Make.Prefab("ReverseBlinkEffect");
        shockwave = Make.Prefab("Shockwave");
        alert = Make.Prefab("AlertEffect");
        blaster = Make.Prefab("BlasterEffect");
        upgradeEffect = Make.Prefab("UpgradeEffect");
        soot = new[] { Make.Prefab("Soot1"), Make.Prefab("Soot2") };
        debris = new[] { Debris("BarrelDebris"), Debris("CrateDebris") };
        bullet = Bullet("Bullet", "Projectile");
        enemyBullet = Bullet("EnemyBullet", "EnemyProjectile");
        shotgunBullet = Bullet("EnemyShotgunBullet", "EnemyProjectile");
        explBullet = Bullet("ExplBullet", "Projectile", true);
        pistol = Weapon("Pistol");
        upgrade = Weapon("Upgraded Pistol");
        // Made with Engine.Prefab directly, so it carries a Text and DodgeText but no sprite or
        // Animator.
        dodge = Engine.Prefab("DodgeText");
        var t = dodge.AddComponent<Text>();
        t.text = "DODGE";
        t.font = font;
        dodge.AddComponent<DodgeText>();
        fullHeart = Heart("FullHeart");
        halfHeart = Heart("HalfHeart");
        emptyHeart = Heart("EmptyHeart");
    }

    static GameObject Bullet(string name, string tag, bool expl = false)
    {
        var p = Make.Prefab(name);
        p.tag = tag;
        // Enemy projectiles go on layer 2, the layer Scenes.Room also gives BattleGround triggers.
        if (tag == "EnemyProjectile") p.layer = 2;
        Make.Body(p, 0, RigidbodyConstraints2D.None);
        Make.Circle(p, 0.1f, true);
        if (expl) p.AddComponent<ExplBullet>().sootPrefabs = soot;
        else p.AddComponent<Bomb>();
        // Explosive bullets get the explosion as their hit effect; all the others get the plain
        // hit effect.
        p.GetComponent<Bomb>().hitEffect = expl ? explosion : hitEffect;
        return p;
    }

    static GameObject Weapon(string name)
    {
        var p = Make.Prefab(name);
        var fp = Make.Go("FirePoint", p.transform, 0, 0.3f);
        var w = p.AddComponent<Pistol>();
        w.explBullet = explBullet;
        w.firePoint = fp.transform;
        w.blasterEffectPrefab = blaster;
        // The Animator is the one Make.Prefab added to this weapon prefab.
        w.blasterAnimator = p.GetComponent<Animator>();
        w.weaponName = "pistol";
        w.uniqueAbilityCD = 5;
        w.weaponSprite = Make.Spr(name);
        w.abilitySprite = Make.Spr(name + " Ability");
        return p;
    }

    static GameObject Debris(string name)
    {
        var p = Engine.Prefab(name);
        // Three pieces spaced 0.2 apart: i = 0, 1, 2 gives x = -0.2, 0 and 0.2. Each has its own
        // body with drag 4 and free rotation.
        for (int i = 0; i < 3; i++)
        {
            var d = Make.Vis(name + " " + i, p.transform, (i - 1) * 0.2f, 0, "Debris");
            Make.Body(d, 4, RigidbodyConstraints2D.None);
            Make.Box(d, 0.2f, 0.2f);
            // global:: names the top-level Debris component rather than this method.
            d.AddComponent<global::Debris>();
        }
        return p;
    }

    static GameObject Heart(string name)
    {
        var p = Engine.Prefab(name);
        // Heart prefabs are UI images, with an Animator added.
        p.AddComponent<Image>().sprite = Make.Spr(name);
        p.AddComponent<Animator>();
        return p;
    }
}

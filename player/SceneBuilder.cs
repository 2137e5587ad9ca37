// Builds the blank scene the game scripts expect, standing in for the Unity scene file: the objects of
// SceneSpec.Objects, then every serialized reference filled with a blank object of the field's type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// Build makes two parentless objects, the scene root and a prefab root. Filler populates both,
    /// Root and PrefabRoot record them, and only the scene root is then activated, so everything
    /// under the prefab root stays inactive in the hierarchy.
    /// </summary>
    public static class SceneBuilder
    {
        public const string RootName = "MainCanvas";
        public const string PrefabRootName = "Prefabs";
        public static readonly Vector2 ScreenSize = new Vector2(1080, 1920);
        public static readonly Vector2 ObjectSize = new Vector2(100, 100);

        /// <summary>The last scene built, and the inactive root holding its prefab templates.</summary>
        public static GameObject Root { get; private set; }
        public static GameObject PrefabRoot { get; private set; }

        /// <summary>Builds the scene inactive, fills it, binds the Inspector buttons, then activates it (Awake, OnEnable).</summary>
        public static GameObject Build()
        {
            GameObject root = NewObject(RootName, null, ScreenSize);
            // Keeping the root inactive while it fills means the game components added under it
            // get Awake and OnEnable only at the activation below, after every reference has been
            // set.
            root.SetActive(false);
            GameObject prefabs = NewObject(PrefabRootName, null, ScreenSize);
            prefabs.SetActive(false);
            new Filler(root, prefabs).Run();
            // These are set before activation, so anything that reads them during that
            // activation's Awake and OnEnable calls finds them set.
            Root = root;
            PrefabRoot = prefabs;
            root.SetActive(true);
            return root;
        }

        internal static GameObject NewObject(string name, Transform parent, Vector2 size)
        {
            var go = new GameObject(name);
            // Passing false keeps the local position and scale as they are, not the world ones.
            if (parent != null) go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = size;
            return go;
        }

        /// <summary>One rule of SceneSpec.Fields, parsed.</summary>
        sealed class Rule
        {
            /// <summary>
            /// Null when the rule gives no number, so an array field falls back to
            /// SceneSpec.DefaultArrayLength (3).
            /// </summary>
            public int? Count;
            public bool Inactive, Skip, Prefab, Self;
            public string Link, Parent;
            public readonly List<Type> Components = new List<Type>();
            public readonly List<string> Children = new List<string>();
            /// <summary>
            /// From "Type*N": "SignInItem*7" makes children SignInItem0 to SignInItem6, each
            /// carrying a SignInItem.
            /// </summary>
            public readonly List<(Type type, int n)> Each = new List<(Type, int)>();
            /// <summary>
            /// "clip=click" becomes ("clip", "click"). After AudioCtrl.onClickAS is made, the new
            /// object's public field clip is set from the owner's public field click.
            /// </summary>
            public readonly List<(string field, string from)> Sets = new List<(string, string)>();
        }

        sealed class Filler
        {
            static readonly Assembly GameAssembly = typeof(GameCtrl).Assembly;
            /// <summary>
            /// Maps short names to concrete, non-generic Component types of the game and engine
            /// assemblies. When both define a name, the OrderBy puts the game's type first, so it
            /// wins.
            /// </summary>
            static readonly Dictionary<string, Type> Types = new[] { GameAssembly, typeof(GameObject).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType)
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.OrderBy(t => t.Assembly == GameAssembly ? 0 : 1).First());

            readonly GameObject root, prefabs;
            /// <summary>
            /// Collected while placing and bound in Run once the GameCtrl component can be looked
            /// up.
            /// </summary>
            readonly List<(Button button, string method)> bindings = new List<(Button, string)>();

            public Filler(GameObject root, GameObject prefabs) { this.root = root; this.prefabs = prefabs; }

            public void Run()
            {
                foreach (string line in SceneSpec.Objects)
                {
                    // "*" expands to each popup in order as "-Name Name": inactive, directly under
                    // the root, with the component of its own name.
                    if (line == "*") foreach (string p in SceneSpec.Popups) Place("-" + p + " " + p);
                    else Place(line);
                }
                // ToList snapshots the components first, since filling adds objects and components
                // to the tree. Components made during filling are filled at depth + 1 by Make and
                // Decorate instead.
                foreach (Component c in GameComponents(root.transform).ToList()) Fill(c, 0);
                // First throws if the scene holds no GameCtrl; Objects places one.
                var ctrl = GameComponents(root.transform).OfType<GameCtrl>().First();
                foreach (var (button, method) in bindings)
                {
                    // Only a public method with no parameters matches; anything else stops the
                    // build with this exception.
                    MethodInfo m = typeof(GameCtrl).GetMethod(method, Type.EmptyTypes)
                        ?? throw new InvalidOperationException("GameCtrl has no method " + method);
                    button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), ctrl, m));
                }
            }

            /// <summary>"[-]path [Component ...] [&gt;GameCtrlMethod] [small]".</summary>
            void Place(string line)
            {
                // Example: "GameMenu/marketBtn Button >OpenFruitMarketUI" finds the parent via
                // root.Find("GameMenu"). It names the object marketBtn, makes it 100x100, and adds
                // a Button, which brings an Image. It then queues the binding.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string path = words[0].TrimStart('-');
                int slash = path.LastIndexOf('/');
                // The parent must already be placed, which is why Objects lists parents first.
                Transform parent = slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash))
                    ?? throw new InvalidOperationException("no parent for " + path);
                // Only objects directly under the root are screen-sized; "cube CubeCtrl small"
                // gets 100x100.
                bool screen = slash < 0 && !words.Contains("small");
                GameObject go = NewObject(path.Substring(slash + 1), parent, screen ? ScreenSize : ObjectSize);
                foreach (string w in words.Skip(1))
                {
                    if (w == "small") continue;
                    // ">M" takes the Button already on the object, so in each binding entry the
                    // Button word comes before it.
                    if (w.StartsWith(">")) bindings.Add((go.GetComponent<Button>(), w.Substring(1)));
                    else AddWith(go, TypeNamed(w));
                }
                // Deactivating comes last, after the components are on.
                if (words[0].StartsWith("-")) go.SetActive(false);
            }

            static Type TypeNamed(string name) => Types.TryGetValue(name, out Type t) ? t
                : throw new InvalidOperationException("no component type named " + name);

            /// <summary>
            /// Depth first: an object's own game components come before its children's.
            /// </summary>
            static IEnumerable<Component> GameComponents(Transform t)
            {
                foreach (Component c in t.GetComponents<Component>())
                    if (c != null && c.GetType().Assembly == GameAssembly) yield return c;
                for (int i = 0; i < t.childCount; i++)
                    foreach (Component c in GameComponents(t.GetChild(i))) yield return c;
            }

            static Component Existing(GameObject go, Type t) => go.GetComponent(t);

            /// <summary>Adds t (and what comes with it) unless present; a second Graphic is not added.</summary>
            static Component AddWith(GameObject go, Type t)
            {
                Component c = Existing(go, t);
                if (c != null) return c;
                // Only one Graphic per object. If an Image came with a Button, a later Text on
                // that object returns null and is not added.
                if (typeof(Graphic).IsAssignableFrom(t) && Existing(go, typeof(Graphic)) != null) return null;
                c = go.AddComponent(t);
                // Companions recurse: Apple adds Button, which adds Image. The existing-component
                // check ends the recursion.
                if (SceneSpec.With.TryGetValue(t.Name, out string with))
                    foreach (string w in with.Split(' ')) AddWith(go, TypeNamed(w));
                return c;
            }

            /// <summary>Public or [SerializeField] instance fields of the game's classes, as Unity serializes them.</summary>
            static IEnumerable<FieldInfo> SerializedFields(Type type)
            {
                // Climbs base classes while they are still in the game assembly. Inherited game
                // fields are included, while engine base classes are not. DeclaredOnly keeps each
                // field from being listed twice, and readonly fields are dropped.
                for (Type t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector))
                            && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
                            yield return f;
            }

            static bool IsRef(Type t) => typeof(Object).IsAssignableFrom(t);
            static bool IsSceneObject(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

            /// <summary>
            /// An unknown key yields a blank rule. "7 - ^helpInfoGroup" gives Count 7, Inactive,
            /// and Parent helpInfoGroup.
            /// </summary>
            static Rule RuleFor(string key)
            {
                var r = new Rule();
                if (!SceneSpec.Fields.TryGetValue(key, out string spec)) return r;
                foreach (string w in spec.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (int.TryParse(w, out int n)) r.Count = n;
                    else if (w == "-") r.Inactive = true;
                    else if (w == "skip") r.Skip = true;
                    else if (w == "prefab") r.Prefab = true;
                    else if (w == "self") r.Self = true;
                    else if (w[0] == '@') r.Link = w.Substring(1);
                    else if (w[0] == '^') r.Parent = w.Substring(1);
                    else if (w[0] == '/') r.Children.Add(w.Substring(1));
                    else if (w.Contains('=')) r.Sets.Add((w.Split('=')[0], w.Split('=')[1]));
                    else if (w.Contains('*')) r.Each.Add((TypeNamed(w.Split('*')[0]), int.Parse(w.Split('*')[1])));
                    else r.Components.Add(TypeNamed(w));
                }
                return r;
            }

            void Fill(Component c, int depth)
            {
                // Made objects have fields that make further objects, so MaxDepth (6) bounds the
                // chain when types refer to one another.
                if (depth > SceneSpec.MaxDepth) return;
                foreach (FieldInfo f in SerializedFields(c.GetType())) FillField(c, f, depth);
            }

            void FillField(Component c, FieldInfo f, int depth)
            {
                // The rule key uses the declaring class, so inherited fields use their base
                // class's rules. Only Link and Parent fall back to the "Type.*" rule; other words
                // come from the field's own rule alone.
                Rule rule = RuleFor(f.DeclaringType.Name + "." + f.Name), all = RuleFor(f.DeclaringType.Name + ".*");
                if (rule.Skip) return;
                Type ft = f.FieldType;
                if (ft.IsArray && IsRef(ft.GetElementType()))
                {
                    // An array that already holds elements is kept.
                    if (f.GetValue(c) is Array cur && cur.Length > 0) return;
                    Type et = ft.GetElementType();
                    Transform holder = ParentFor(c, f, rule, all, depth);
                    // For scene objects this makes a holder named after the field.
                    // GameMain.appleArray with "5" gives appleArray holding appleArray0 to
                    // appleArray4.
                    if (IsSceneObject(et)) holder = NewObject(f.Name, holder, ObjectSize).transform;
                    var arr = Array.CreateInstance(et, rule.Count ?? SceneSpec.DefaultArrayLength);
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Make(et, f.Name + i, holder, rule, depth), i);
                    f.SetValue(c, arr);
                    return;
                }
                // Non-reference fields and fields already holding a live object are kept.
                // UnityEngine.Object's == treats a destroyed object as null.
                if (!IsRef(ft) || (f.GetValue(c) is Object o && o != null)) return;

                string link = rule.Link ?? all.Link;
                // "@." is the root. "@*" matches a root child by field name ignoring case, so
                // GameCtrl's toastUIPrf, with no link of its own, takes "@*". Otherwise the path
                // is found from the root, and a failed lookup falls through to making a new
                // object.
                GameObject target = link == null ? null : link == "." ? root
                    : link == "*" ? Children(root.transform).FirstOrDefault(t => string.Equals(t.name, f.Name, StringComparison.OrdinalIgnoreCase))?.gameObject
                    : root.transform.Find(link)?.gameObject;
                // self overrides any link.
                if (rule.Self) target = c.gameObject;
                if (target != null)
                {
                    Decorate(target, rule, depth);
                    // As hands a GameObject field the object, a Transform field its transform, and
                    // a component field the existing or newly added component.
                    f.SetValue(c, As(target, ft));
                    return;
                }
                // The name test sends fields such as toastUIPrf and prefabTaskItem under the
                // inactive prefab root.
                bool prefab = rule.Prefab || f.Name.EndsWith("Prf") || f.Name.StartsWith("prefab");
                Object made = Make(ft, f.Name, prefab ? prefabs.transform : ParentFor(c, f, rule, all, depth), rule, depth);
                f.SetValue(c, made);
                foreach (var (field, from) in rule.Sets)
                    made.GetType().GetField(field).SetValue(made, c.GetType().GetField(from).GetValue(c));
            }

            static IEnumerable<Transform> Children(Transform t)
            {
                for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
            }

            /// <summary>The owner's object, or the object of the field the rule names ("^field"), filled first if need be.</summary>
            Transform ParentFor(Component c, FieldInfo f, Rule rule, Rule all, int depth)
            {
                string name = rule.Parent ?? all.Parent;
                // The self-name guard stops a loop. GameMain.* says ^gameMenu, yet the gameMenu
                // field itself takes the owner's transform.
                if (name == null || name == f.Name) return c.transform;
                FieldInfo pf = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (pf == null) return c.transform;
                // The named field is filled first, so field order doesn't matter. FillField
                // returns early on a set field, so a repeat call is harmless.
                FillField(c, pf, depth);
                object v = pf.GetValue(c);
                // A null or asset value falls back to the owner's transform.
                return v is GameObject go ? go.transform : v is Component pc ? pc.transform : c.transform;
            }

            static object As(GameObject go, Type ft) =>
                ft == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(ft) ? go.transform : (object)AddWith(go, ft);

            /// <summary>A blank object of type t named name: a scene object under parent, or an asset.</summary>
            Object Make(Type t, string name, Transform parent, Rule rule, int depth)
            {
                if (IsSceneObject(t) || typeof(Transform).IsAssignableFrom(t))
                {
                    GameObject go = NewObject(name, parent, ObjectSize);
                    Object result = go;
                    if (typeof(Transform).IsAssignableFrom(t)) result = go.transform;
                    else if (t != typeof(GameObject))
                        result = AddWith(go, t.IsAbstract && t.IsAssignableFrom(typeof(Image)) ? typeof(Image) : t);
                    Decorate(go, rule, depth);
                    // This comes after Decorate, so a rule's own Graphic takes the slot. With
                    // "Text" on a GameObject field, the Image is refused as a second Graphic.
                    if (t == typeof(GameObject)) AddWith(go, typeof(Image));
                    // ToList snapshots the components, since Fill can add more to this object.
                    foreach (Component c in go.GetComponents<Component>().Where(x => x.GetType().Assembly == GameAssembly).ToList())
                        Fill(c, depth + 1);
                    // Deactivation comes only after the object is decorated and filled.
                    if (rule.Inactive) go.SetActive(false);
                    return result;
                }
                Object asset;
                if (t == typeof(Sprite)) asset = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                else if (t == typeof(Texture2D)) asset = new Texture2D(100, 100);
                else if (t == typeof(TextAsset)) asset = new TextAsset("");
                else if (t == typeof(AudioClip)) asset = new AudioClip(name, 1f);   // a clip lasts a second
                else asset = Activator.CreateInstance(t, true) as Object;
                if (asset != null) asset.name = name;
                return asset;
            }

            /// <summary>The rule's added components, blank children and repeated children.</summary>
            void Decorate(GameObject go, Rule rule, int depth)
            {
                foreach (Type t in rule.Components) AddWith(go, t);
                foreach (string child in rule.Children)
                    if (go.transform.Find(child) == null) AddWith(NewObject(child, go.transform, ObjectSize), typeof(Image));
                foreach (var (type, n) in rule.Each)
                    for (int i = 0; i < n; i++)
                    {
                        GameObject item = NewObject(type.Name + i, go.transform, ObjectSize);
                        Component c = AddWith(item, type);
                        // Only game-assembly components have fields to fill; engine components
                        // such as Image are left blank.
                        if (c != null && c.GetType().Assembly == GameAssembly) Fill(c, depth + 1);
                    }
            }
        }
    }
}

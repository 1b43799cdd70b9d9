// The start's "screen" command: what a player would see, as text. Each visible window with the
// texts, buttons and toggles of its active objects, then the aircraft and projectiles in flight
// and the tower's HP.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Display
{
    /// <summary>The object's path of names, without the windows' "content" objects; a name that
    /// siblings share gets its index among them, as "level(Clone)[3]".</summary>
    public static string PathOf(Transform t)
    {
        // Names are gathered from the object up to the root, and each is inserted at the front, so
        // the result reads root first, as "Canvas/map/level(Clone)[3]".
        var names = new List<string>();
        for (; t != null; t = t.parent)
        {
            // Only a "content" object directly under a UIWindow is skipped, so a window's children
            // read as "window/child"; a "content" object anywhere else keeps its name.
            if (t.gameObject.name == "content" && t.parent != null && t.parent.GetComponent<UIWindow>() != null) continue;
            string name = t.gameObject.name;
            if (t.parent != null)
            {
                // The index counts from 0 among same-named siblings in sibling order, and a unique
                // name gets no suffix. A root object has no parent, so it never gets an index,
                // even when another root shares its name.
                List<Transform> same = t.parent.Cast<Transform>().Where(s => s.gameObject.name == name).ToList();
                if (same.Count > 1) name += "[" + same.IndexOf(t) + "]";
            }
            names.Insert(0, name);
        }
        return string.Join("/", names);
    }

    /// <summary>The windows a player sees: active, with their content shown.</summary>
    public static List<UIWindow> VisibleWindows()
    {
        // FindObjectsOfType skips inactive objects, so a window must be active and also report
        // isVisible.
        return Object.FindObjectsOfType<UIWindow>().Where(w => w.isVisible).ToList();
    }

    private static bool InVisibleWindow(Component c)
    {
        UIWindow window = c.GetComponentInParent<UIWindow>();
        // A component under no window counts as visible.
        return window == null || window.isVisible;
    }

    /// <summary>Buttons and toggles on active objects outside hidden windows.</summary>
    public static IEnumerable<Selectable> VisibleSelectables()
    {
        return Object.FindObjectsOfType<Selectable>().Where(InVisibleWindow);
    }

    private static string F(float v)
    {
        // One decimal in the invariant culture, so the output uses a dot in every locale: 2.345
        // prints as "2.3".
        return v.ToString("0.0", CultureInfo.InvariantCulture);
    }

    public static void Print(TextWriter output)
    {
        output.WriteLine("== screen at " + F(Time.time) + " s ==" + (Game.pause ? " (paused)" : string.Empty));
        foreach (UIWindow window in VisibleWindows())
        {
            output.WriteLine("[" + window.gameObject.name + "]");
            // Without includeInactive, GetComponentsInChildren skips inactive objects, so anything
            // under a hidden panel is left out.
            foreach (Component c in window.GetComponentsInChildren<Component>())
            {
                // A window nested in this one lists its own components, so they are skipped here
                // and printed only once.
                if (c.GetComponentInParent<UIWindow>() != window) continue;
                // The name is relative to the window: the window's path prefix and the slash after
                // it are stripped, so "Canvas/shop/_coins" becomes "_coins".
                string name = PathOf(c.transform).Substring(PathOf(window.transform).Length).TrimStart('/');
                // Each component is printed only by the first branch it matches. A Text with empty
                // text matches no branch and prints nothing. Lives counts the images named "heart"
                // that are full (fillAmount of at least 1) against a fixed 5.
                if (c is Text text && !string.IsNullOrEmpty(text.text)) output.WriteLine("  text " + name + ": " + text.text.Replace("\n", " "));
                else if (c is Button button) output.WriteLine("  button " + name + (button.IsInteractable() ? string.Empty : " (disabled)"));
                else if (c is UIButtonLevel level && level.stars.Any(st => st.activeInHierarchy)) output.WriteLine("  stars " + name + ": " + level.stars.Count(st => st.activeInHierarchy));
                else if (c is UILivesPanel panel) output.WriteLine("  lives " + panel.GetComponentsInChildren<Image>().Count(i => i.gameObject.name == "heart" && i.fillAmount >= 1f) + "/5");
                else if (c is Toggle toggle) output.WriteLine("  toggle " + name + (toggle.isOn ? " [on]" : " [off]") + (toggle.IsInteractable() ? string.Empty : " (disabled)"));
            }
        }
        // Aircraft without a config are left out.
        foreach (BaseAircraft aircraft in Object.FindObjectsOfType<BaseAircraft>().Where(a => a.config != null))
        {
            Vector3 p = aircraft.transform.position;
            // An aircraft is marked hidden only when it has a StealthModule that reports not
            // visible; without the module it is always shown.
            bool hidden = aircraft.GetComponentInChildren<StealthModule>() is StealthModule stealth && !stealth.isVisable;
            output.WriteLine("aircraft " + aircraft.name + " at (" + F(p.x) + ", " + F(p.y) + ") hp " + F(aircraft.hp) + (hidden ? " (hidden)" : string.Empty));
        }
        foreach (Projectile projectile in Object.FindObjectsOfType<Projectile>())
        {
            Vector3 p = projectile.transform.position;
            // Only projectiles within 100 units of x = 0 are listed.
            if (Mathf.Abs(p.x) > 100f) continue;
            output.WriteLine("projectile " + projectile.weaponType + " at (" + F(p.x) + ", " + F(p.y) + ")");
        }
        // componentsInited is tested first, so Game.playerBase is not read before then.
        if (Game.componentsInited && Game.playerBase.gameObject.activeInHierarchy)
        {
            output.WriteLine("tower hp " + Game.playerBase.hp + "/" + Game.playerBase.maxHp.IntValue);
        }
    }
}

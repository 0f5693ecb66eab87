// Starts the plugin in the stand-in game and plays one run through it: a level of N valuables
// (the first argument, 20 by default), the found animation of a spawned token, the extraction of
// the haul, the shops that it pays for and a save load.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// A first argument that is not a whole number makes int.Parse throw, so the run stops before
// anything is set up.
int count = args.Length > 0 ? int.Parse(args[0]) : 20;
var host = new Host();
host.Stats.SaveFileCreate();
Host.LoadPlugin();
// Engine frames run until the plugin has registered a valuable under "Valuables - Generic", or
// until 1200 frames pass. If none is registered by then, the level is built only from the vanilla
// valuables.
for (int frame = 0; frame < 1200 && REPOLib.Modules.Valuables.GetValuables("Valuables - Generic").Count == 0; frame++)
    EngineLoop.Frame();

var spawned = host.SetupLevel(count);
// Tokens are picked out by the start of their object name, not by a component.
var tokens = spawned.Where(go => go.name.StartsWith("Pirate Shop Token")).ToList();
Console.WriteLine($"Level: {spawned.Count} valuables spawned, {tokens.Count} of them Pirate Shop Tokens.");

if (tokens.Count > 0)
{
    // Marking the first token as held by this machine's player is the only trigger here. The loop
    // below just watches for an overlay to appear.
    tokens[0].GetComponent<PhysGrabObject>().grabbedLocal = true;
    Console.WriteLine("Grabbed the first token.");
    CanvasGroup overlay = null;
    Vector2 shownAt = new Vector2(-1f, -1f);
    bool fading = false;
    float start = Time.unscaledTime;
    for (int frame = 0; frame < 700; frame++)
    {
        EngineLoop.Frame();
        // The overlay is searched for each frame until one exists, and is then kept. Frames before
        // that are skipped.
        overlay ??= Resources.FindObjectsOfTypeAll<CanvasGroup>().FirstOrDefault();
        if (overlay == null) continue;
        var image = (RectTransform)overlay.GetComponentsInChildren<RawImage>()[0].transform;
        var sound = overlay.GetComponent<AudioSource>();
        float at = Time.unscaledTime - start;
        // A line prints only when the shown frame's anchor moves, so each step of the animation is
        // logged once. Because shownAt starts at (-1, -1), the first frame seen always prints.
        if (image.anchorMin.x != shownAt.x || image.anchorMin.y != shownAt.y)
        {
            shownAt = image.anchorMin;
            Console.WriteLine($"{at:0.00} s: overlay alpha {overlay.alpha:0.##}, frame shown at {image.anchorMin}-{image.anchorMax}, sound playing: {sound.isPlaying}");
        }
        // The flag keeps the fading line to a single print, for the first frame whose alpha is
        // between 0 and 0.5.
        if (overlay.alpha <= 0.5f && overlay.alpha > 0f && !fading)
        {
            fading = true;
            Console.WriteLine($"{at:0.00} s: overlay fading, alpha {overlay.alpha:0.00}");
        }
        if (overlay.alpha == 0f)
        {
            Console.WriteLine($"{at:0.00} s: overlay ended, alpha 0, sound playing: {sound.isPlaying}");
            break;
        }
    }
}

// OrderBy is stable and puts the grabbed token first. DestroyTheFirstPhysObjectsInHaulList then
// extracts that token alone before the rest of the haul goes together.
host.Round.dollarHaulList.AddRange(spawned.OrderBy(go => tokens.Count > 0 && go == tokens[0] ? 0 : 1));
host.Extraction.DestroyTheFirstPhysObjectsInHaulList();
host.Extraction.DestroyAllPhysObjectsInHaulList();
EngineLoop.Frame();
int banked = host.BankedFreeShops;
Console.WriteLine($"Extracted the haul: {banked} free shop(s) banked.");

// One shop is entered for each banked free shop, plus one more. SetupLevel(0) after each clears
// levelIsShop and spawns nothing, so every pass counts as leaving the shop.
for (int shop = 1; shop <= banked + 1; shop++)
{
    var (item, stand) = host.EnterShop();
    Console.WriteLine($"Shop {shop}: item price {item.value}, total {host.Shop.totalCost}, reroll cost {stand.Reroll()}.");
    host.SetupLevel(0);
}

// Reloading the current save shows the banked count as the save restores it into runStats.
host.Stats.LoadGame(host.Stats.saveFileCurrent);
Console.WriteLine($"Loaded the save: {host.BankedFreeShops} free shop(s) banked.");

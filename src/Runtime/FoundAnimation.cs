/*
 * Shows a fullscreen overlay of timed PNG frames while a WAV plays, then fades it out. Play
 * creates one persistent canvas on first use and then restarts the Run coroutine. Run loads the
 * sound once, picks the frame due at the elapsed unscaled time, decodes it into one shared texture
 * and moves the image to that frame's rectangle. The frame list is built once in Create from the
 * embedded file names. Exceptions thrown while Play creates or starts the overlay are logged
 * instead of passed to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

#nullable enable

namespace FortnitePirateToken.Runtime
{
    /// <summary>
    /// Fullscreen animation with sound: PNG frames from the embedded anim folder,
    /// ordered by the frame index in their names and placed by the rectangle the
    /// names give, painted into one texture over a 16:9 area fitted to the screen.
    /// </summary>
    internal sealed class FoundAnimation : MonoBehaviour
    {
        private const string FrameFolder = "Assets/token/anim";
        private const string SoundPath = "token/found.wav";
        private const float FrameRate = 30f;
        private const float SourceWidth = 1920f;
        private const float SourceHeight = 1080f;
        private const float Duration = 10f;
        private const float FadeOut = 0.5f;
        private const float Volume = 0.9f;

        /// <summary>
        /// One shared overlay; Unity's null check also reports a destroyed object, so Play rebuilds
        /// the overlay if its root was destroyed.
        /// </summary>
        private static FoundAnimation? _instance;
        private readonly struct Frame
        {
            public readonly int Index;
            public readonly string Path;
            public readonly Vector2 AnchorMin;
            public readonly Vector2 AnchorMax;

            public Frame(int index, string path, float x, float y, float w, float h)
            { Index = index; Path = path;
              // Source y counts down from the top while anchors count up from the bottom, hence
              // the flip: x=0, y=0, w=960, h=540 gives AnchorMin (0, 0.5) and AnchorMax (0.5, 1),
              // the top-left quarter.
              AnchorMin = new Vector2(x / SourceWidth, 1f - (y + h) / SourceHeight);
              AnchorMax = new Vector2((x + w) / SourceWidth, 1f - y / SourceHeight); }
        }

        private RawImage _image = null!;
        private CanvasGroup _group = null!;
        private AudioSource _audio = null!;
        private Texture2D _texture = null!;
        private AudioClip? _clip;
        private RectTransform _imageRect = null!;
        private List<Frame> _frames = null!;
        private Coroutine? _playing;

        /// <summary>Starts (or restarts) the animation. Never throws: a broken asset
        /// costs the celebration, not the currency.</summary>
        public static void Play()
        {
            try
            {
                if (_instance == null) Create();
                _instance!.Restart();
            }
            catch (Exception e) { FortnitePirateTokenPlugin.Logger.LogError($"Could not play the found animation: {e}"); }
        }

        private static void Create()
        {
            var root = new GameObject("FortnitePirateToken Found Animation");
            // Keeps the overlay across scene loads so that _instance stays usable.
            UnityEngine.Object.DontDestroyOnLoad(root);

            var canvas = root.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order draws the overlay above canvases that have lower orders.
            canvas.sortingOrder = 5000;

            _instance = root.AddComponent<FoundAnimation>();
            _instance._group = root.AddComponent<CanvasGroup>();
            // The group neither blocks raycasts nor takes input, so clicks pass through the
            // overlay to the game.
            _instance._group.blocksRaycasts = false;
            _instance._group.interactable = false;

            var holder = new GameObject("Picture");
            holder.transform.SetParent(root.transform, false);
            var rect = holder.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // FitInParent keeps the picture at 16:9 inside the screen, centred and letterboxed
            // where the ratios differ.
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = Vector2.zero;
            var fitter = holder.AddComponent<AspectRatioFitter>();
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            fitter.aspectRatio = SourceWidth / SourceHeight;

            var frameObject = new GameObject("Frame");
            frameObject.transform.SetParent(holder.transform, false);
            _instance._imageRect = frameObject.AddComponent<RectTransform>();
            // Zero offsets make the frame fill exactly the anchor rectangle that Run sets for each
            // frame.
            _instance._imageRect.offsetMin = Vector2.zero;
            _instance._imageRect.offsetMax = Vector2.zero;
            // One texture is reused for every frame; LoadImage resizes it to each decoded PNG.
            _instance._texture = new Texture2D(2, 2, TextureFormat.RGBA32, false) { name = "found animation frame" };
            _instance._texture.wrapMode = TextureWrapMode.Clamp;
            _instance._texture.filterMode = FilterMode.Bilinear;
            _instance._image = frameObject.AddComponent<RawImage>();
            _instance._image.texture = _instance._texture;
            _instance._image.raycastTarget = false;

            _instance._audio = root.AddComponent<AudioSource>();
            _instance._audio.playOnAwake = false;
            _instance._audio.spatialBlend = 0f;
            _instance._audio.volume = Volume;
            // ignoreListenerPause lets the sound keep playing while the audio listener is paused.
            _instance._audio.ignoreListenerPause = true;

            _instance._frames = ListFrames();
            // Starts hidden until Run sets the alpha.
            _instance._group.alpha = 0f;
        }

        private static List<Frame> ListFrames()
        {
            var frames = new List<Frame>();
            foreach (string path in EmbeddedAssets.List(FrameFolder))
            {
                string[] parts = Path.GetFileNameWithoutExtension(path).Split('_');
                // Names must split into exactly five underscore-separated parts, for example
                // f12_0_0_960_540: index 12, drawn at x 0 and y 0 with width 960 and height 540.
                // Any other name, or any part that is not an integer, is skipped.
                if (parts.Length != 5) continue;
                var numbers = new int[5];
                bool ok = true;
                for (int i = 0; i < 5; i++)
                    ok &= int.TryParse(i == 0 ? parts[i].TrimStart('f') : parts[i],
                        NumberStyles.Integer, CultureInfo.InvariantCulture, out numbers[i]);
                if (ok) frames.Add(new Frame(numbers[0], path, numbers[1], numbers[2], numbers[3], numbers[4]));
            }
            // Sorting by index lets Run stop scanning at the first frame that is not yet due.
            frames.Sort((a, b) => a.Index.CompareTo(b.Index));
            return frames;
        }

        private void Restart()
        {
            // A second Play during playback stops the running coroutine and starts again from the
            // first frame, with the sound restarted.
            if (_playing != null) StopCoroutine(_playing);
            _playing = StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            // The clip is decoded on the first run only and reused after that.
            if (_clip is null) _clip = EmbeddedAssets.LoadWavPcm16(SoundPath);
            _audio.clip = _clip;
            _audio.Play();

            int shown = -1;
            // Unscaled time keeps the timing unaffected by a paused or slowed time scale.
            float start = Time.unscaledTime;
            _group.alpha = 1f;

            while (true)
            {
                float elapsed = Time.unscaledTime - start;
                if (elapsed >= Duration + FadeOut) break;

                // Latest frame whose timestamp has passed; frames never move backwards.
                int target = -1;
                // Frame 12 at 30 fps is due at 0.4 seconds; the scan ends at the first frame that
                // is not yet due.
                for (int i = 0; i < _frames.Count && _frames[i].Index / FrameRate <= elapsed; i++) target = i;
                if (target >= 0 && target != shown)
                {
                    shown = target;
                    Frame frame = _frames[target];
                    // Decodes only when the chosen frame changes, so each frame is read once per
                    // showing rather than on every rendered frame.
                    ImageConversion.LoadImage(_texture, EmbeddedAssets.ReadBytes(frame.Path));
                    _imageRect.anchorMin = frame.AnchorMin;
                    _imageRect.anchorMax = frame.AnchorMax;
                    _imageRect.offsetMin = Vector2.zero;
                    _imageRect.offsetMax = Vector2.zero;
                }

                // Full opacity for ten seconds, then a linear fade over half a second: at 10.25
                // seconds the alpha is 0.5.
                _group.alpha = elapsed <= Duration ? 1f : 1f - (elapsed - Duration) / FadeOut;
                yield return null;
            }

            // Clears the handle so that a later Restart has no finished coroutine to stop.
            _group.alpha = 0f;
            _audio.Stop();
            _playing = null;
        }
    }
}

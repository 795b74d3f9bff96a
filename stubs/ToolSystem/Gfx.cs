// Stand-in for the maker's layout-animation runtime (ToolSystem.Gfx): animations "play" for a few
// frames and stop; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ToolSystem.Gfx
{
    /// <summary>A pack of UV sheets that a layout's image tags use.</summary>
    [System.Serializable]
    public class TexUVFilePack
    {
        public TexUVListManager CreateUvManager() => new TexUVListManager();
    }

    /// <summary>The UV lists of one pack, handed to the runtime.</summary>
    public class TexUVListManager { }

    /// <summary>The layout tree a runtime shows.</summary>
    public class LayoutData
    {
        public AbsoluteLayout Root { get; } = new AbsoluteLayout("root");
    }

    /// <summary>A layout node with child views. An animation runs for its span of frames (60 a second).</summary>
    public class AbsoluteLayout
    {
        const int AnimFrames = 30;
        readonly List<AbsoluteLayout> views = new List<AbsoluteLayout>();
        float stopTime = float.MinValue;

        public AbsoluteLayout(string id) { ID = id; }

        public string ID { get; }
        public int viewCount => views.Count;
        public AbsoluteLayout this[int index] => views[index];

        /// <summary>Plays from frame go to frame stop and holds there.</summary>
        public void StartAnimGoStopFrame(int go, int stop) => stopTime = Time.time + (stop - go) / 60f;

        /// <summary>Plays the go animation on this node and every child, then holds on the stop label.</summary>
        public void StartAllAnimGoStop(string go, string stop)
        {
            StartAnimGoStopFrame(0, AnimFrames);
            foreach (AbsoluteLayout view in views) view.StartAllAnimGoStop(go, stop);
        }

        public bool IsPlayingAll() => Time.time < stopTime || views.Any(v => v.IsPlayingAll());
    }

    /// <summary>Shows a layout on a uGUI object.</summary>
    public class LayoutUGUIRuntime : MonoBehaviour
    {
        /// <summary>The textures of one pack matched to the layout's tags.</summary>
        public class TextureSet { }

        public LayoutData Layout { get; } = new LayoutData();
        public bool IsReady { get; private set; }
        public bool IsUpdate { get; set; }

        public void Initialize(TexUVListManager[] uvManagers) => IsReady = true;

        public TextureSet[] CollectUseTextureSet(TexUVFilePack[] packs) => packs.Select(p => new TextureSet()).ToArray();

        /// <summary>Nothing is drawn, so pasting keeps no texture.</summary>
        public void PasteTexture(TextureSet[] textureSets) { }
    }
}

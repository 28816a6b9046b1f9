/*
 * Holds a single shared instance, Current, that turns logo image bytes into textures for the
 * editor. The live path keys a cache by the MD5 of the bytes, so identical images are decoded
 * once. It calls back at once with a freshly instantiated copy, so each caller holds its own
 * texture. The members marked obsolete with the error flag cannot be used from compiled code; they
 * cache by logo object and decode in a coroutine that shows a loading block.
 */
using CalraRio.Unity;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
public class CustomLogoSystemEditor
{
    public static CustomLogoSystemEditor Current { get; private set; } = new CustomLogoSystemEditor();
    private Dictionary<string, Texture2D> logoTextures { get; } = new Dictionary<string, Texture2D>();
    private UndoSystem undo;
    List<string> loading = new List<string>();
    [Obsolete("使用文件名获取贴图", true)]
    public Dictionary<string, LogoThumbPair> AddedLogos
    {
        get;
        private set;
    } = new Dictionary<string, LogoThumbPair>();
    [Obsolete("使用文件名获取贴图", true)]
    public Dictionary<string, CustomLogo> logoMaps
    {
        get;
    } = new Dictionary<string, CustomLogo>();

    private CustomLogoSystemEditor()
    {
        undo = new UndoSystem();
    }

    internal void GetTextureAsync(byte[] imgData, Action<Texture2D> onfinished)
    {
        string hash = VisionFontUtil.Tools.GetMD5(imgData);
        if (!logoTextures.ContainsKey(hash)){
            logoTextures.Add(hash, CreateTexture(imgData));
        }
        // Example: two rows with the same image bytes get the same hash, so the second decode is
        // skipped, but each row still receives a separate copy.
        onfinished?.Invoke(UnityEngine.Object.Instantiate(logoTextures[hash]));
    }

    private Texture2D CreateTexture(byte[] imgData)
    {
        // LoadImage replaces the 1x1 placeholder size with the size of the decoded image.
        Texture2D texture2d = new Texture2D(1,1);
        texture2d.LoadImage(imgData);
        return texture2d;
    }

    [Obsolete("使用文件名获取贴图", true)]
    internal void GetTextureAsync(CustomLogo reference, Action<Texture2D> onfinished)
    {
        string hash = string.Empty;
        // A logo seen before is found by scanning for its value; a new one is keyed by the MD5 of
        // its bytes, replacing any logo with the same bytes.
        if (!logoMaps.ContainsValue(reference))
        {
            hash = VisionFontUtil.Tools.GetMD5(reference.logoData);
            if (!logoMaps.ContainsKey(hash))
                logoMaps.Add(hash, reference);
            else
                logoMaps[hash] = reference;
        }
        else
        {
            foreach (var item in logoMaps)
            {
                if (item.Value == reference)
                {
                    hash = item.Key;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(hash))
        {
            Debug.LogError("无法请求到 Logo 对象");
            return;
        }

        if (AddedLogos.ContainsKey(hash))
        {
            onfinished?.Invoke(AddedLogos[hash].Texture);
        }
        else
        {
            CreateTextureAsync(hash, reference, onfinished);
        }
    }
    [Obsolete]
    private void CreateTextureAsync(string hash,CustomLogo reference, Action<Texture2D> onfinished)
    {
        CoroutineHelper.PushCoroutine(coroutine_CreateTextureAsync(hash, reference,onfinished));
    }
    [Obsolete]
    private IEnumerator coroutine_CreateTextureAsync(string hash, CustomLogo reference, Action<Texture2D> onfinished)
    {
        // Waits while another run is decoding the same hash, then checks the cache again, so
        // concurrent requests for one hash reuse the first decode.
        while (loading.Contains(hash))
        {
            yield return new WaitForEndOfFrame();
        }

        if (AddedLogos.ContainsKey(hash))// 再检查一次
        {
            onfinished?.Invoke(AddedLogos[hash].Texture);
            yield break;
        }

        loading.Add(hash);
        LoadingBlock.SetOn("加载Logo中");
        Texture2D texture2d = new Texture2D(1, 1);
        texture2d.LoadImage(reference.logoData);

        yield return new WaitForEndOfFrame();

        AddedLogos.Add(hash, new LogoThumbPair
        {
            Logo = reference,
            Texture = texture2d
        });

        onfinished.Invoke(texture2d);
        CoroutineHelper.DoInLater(()=>
        {
            LoadingBlock.SetOff("");
        }, 0.125f);

        // Removed only after the cache entry exists, so waiting runs find the texture when they
        // check again.
        loading.Remove(hash);
    }

    public class LogoThumbPair
    {
        public CustomLogo Logo;
        public Texture2D Texture;
    }
}

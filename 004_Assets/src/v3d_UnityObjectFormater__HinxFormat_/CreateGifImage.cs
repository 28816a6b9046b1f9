/*
 * Decodes the GIF held in the serialized string m_Gif into per-frame PNG data on a worker task,
 * turns each frame into a Texture2D, and then cycles those textures through the RawImage on this
 * object. Start launches the PrepareGifs coroutine. Update does nothing until that coroutine sets
 * isFinished, and from then on it shows one new frame every 1/fps seconds.
 */
using CalraRio.Drawing;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CreateGifImage : MonoBehaviour
{
    RawImage img;
    [SerializeField]
    Texture[] tArray;
    [SerializeField]
    string m_Gif = string.Empty;
    float timer;
    [SerializeField]
    float fps = 24;
    int tIndex;
    bool isFinished = false;


    private void Start()
    {
        img = GetComponent<RawImage>();
        StartCoroutine(PrepareGifs());
    }

    IEnumerator PrepareGifs()
    {
        Debug.Log(System.DateTime.Now.ToString());
      // Task.Run moves the decoding off the main thread, and the coroutine polls IsCompleted once
      // per frame instead of blocking on the result.
      var tsk=  System.Threading.Tasks.Task.Run(()=> m_Gif.DeCompressGifToPngDatas());
        while (!tsk.IsCompleted) yield return null;
        byte[][] datas = tsk.Result;
        Debug.Log(System.DateTime.Now.ToString());
        tArray = new Texture2D[datas.Length];
        for (int i = 0; i < datas.Length; i++)
        {
            Texture2D g = new Texture2D(1, 1);
            if (datas[i] == null || datas[i].Length == 0)
            {
                Debug.LogError("Dat is Null");
                continue;
            }
            // LoadImage resizes the 1x1 placeholder to the decoded size. Frames that are empty or
            // fail to load stay null in tArray.
            if (g.LoadImage(datas[i]))
                tArray[i] = g;
            else
                Debug.LogError("Unable to load img");
        }
        Debug.Log(System.DateTime.Now.ToString());
        isFinished = true;
    }
    private void Update()
    {
        if(isFinished)
        if (Time.time > timer)
        {
                // The index advances before display, so the first frame shown is index 1. With fps
                // 24 the next change is scheduled about 0.042 s later.
                tIndex++;
                if (tIndex >= tArray.Length)
                    tIndex -= tArray.Length;
                img.texture = tArray[tIndex];
                timer = Time.time + 1 / fps;
        }
    }
}

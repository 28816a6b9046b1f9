using System.IO;
using NAudio.Wave;

/// <summary>
/// 把音频文件的数据流读成 NAudio 可播放的 WaveStream（wav 或 mp3）
/// </summary>
public static class NAudioUtility
{
    public static WaveStream GetWaveStream(Stream stream)
    {
        var head = new byte[4];
        long start = stream.Position;
        int n = stream.Read(head, 0, 4);
        stream.Position = start;
        if (n == 4 && head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F')
            return new WaveFileReader(stream);
        return new Mp3FileReader(stream, format => new NLayer.NAudioSupport.Mp3FrameDecompressor(format)); // managed MP3 decoding (NLayer), not Windows' ACM
    }
}

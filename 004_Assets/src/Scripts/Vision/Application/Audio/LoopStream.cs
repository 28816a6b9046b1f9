/*
 * Wraps an NAudio wave stream so that reads wrap back to the start, making playback loop until
 * EnableLooping is cleared. Format, length and position all pass straight through to the source.
 */
using NAudio.Wave;


public class LoopStream : WaveStream
{
    WaveStream sourceStream;
    public LoopStream(WaveStream sourceStream)
    {
        this.sourceStream = sourceStream;
        this.EnableLooping = true;
    }

    public bool EnableLooping { get; set; }

    public override WaveFormat WaveFormat
    {
        get { return sourceStream.WaveFormat; }
    }

    public override long Length
    {
        get { return sourceStream.Length; }
    }

    public override long Position
    {
        get { return sourceStream.Position; }
        set { sourceStream.Position = value; }
    }

    /// <summary>
    /// Fills the whole request by rewinding the source each time it ends. For example, a 1000-byte
    /// source at position 900 with count 300 reads 100 bytes, gets 0, rewinds, then reads the other
    /// 200. A zero read at position 0 means the source is empty, and without the break the loop
    /// would never end.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        int totalBytesRead = 0;

        while (totalBytesRead < count)
        {
            int bytesRead = sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
            if (bytesRead == 0)
            {
                if (sourceStream.Position == 0 || !EnableLooping)
                {
                    // something wrong with the source stream
                    break;
                }
                // loop
                sourceStream.Position = 0;
            }
            totalBytesRead += bytesRead;
        }
        return totalBytesRead;
    }
}

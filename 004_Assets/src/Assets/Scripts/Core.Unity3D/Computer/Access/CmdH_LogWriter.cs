/*
 * Appends every received line to the named file, then returns false so later handlers still see
 * the line.
 */
using System.IO;

public class CmdH_LogWriter : IStringHandler
{
    string fileName;
    public CmdH_LogWriter(string fileName)
    {
        this.fileName=fileName;
    }

    public bool HandleString(string txt)
    {
        File.AppendAllLines(fileName, new string[] { txt }); ;
        return false;
    }
}

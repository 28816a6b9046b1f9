// Stand-in for Windows' user32.dll, kernel32.dll and winmm.dll. The stand-in is native code (user32.c, kernel32.c,
// winmm.c) that Win32Native.csproj builds with gcc; this assembly holds no code and only carries the libraries and their
// dllmap (Assembly-CSharp.dll.config, NAudio.dll.config) to the output folders of the projects that reference it.

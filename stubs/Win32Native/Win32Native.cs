// Stand-in for Windows' user32.dll and kernel32.dll. The stand-in is native code (user32.c, kernel32.c) that
// Win32Native.csproj builds with gcc; this assembly holds no code and only carries the libraries and their dllmap
// (Assembly-CSharp.dll.config) to the output folders of the projects that reference it.

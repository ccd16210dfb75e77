// Opaque handle type as windows.h declares it.
public struct HINSTANCE__ { public int unused; }

// Opaque handle types as windows.h declares them.
public struct HWND__ { public int unused; }
public struct HDC__ { public int unused; }

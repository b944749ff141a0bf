/* Stand-in for Windows' user32.dll (the Windows host), for mono on Linux: only the two
 * functions that Form1 calls when the title bar is dragged. It does not move windows;
 * it lets the handler run so that the program goes on. Built as libuser32.so by stubs/run.sh. */
int ReleaseCapture(void) { return 1; }

int SendMessage(void *hWnd, int msg, int wParam, int lParam) { return 0; }

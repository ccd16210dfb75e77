/* Stand-in for user32.dll: SendMessage hands the message to the display host stand-in, which
   registers its handler with SetMessageHandler at start, and returns the handler's answer. */

typedef int (*message_handler)(int hwnd, int msg, int wParam, int lParam);
static message_handler handler;

void SetMessageHandler(message_handler h) { handler = h; }

int SendMessage(int hwnd, int msg, int wParam, int lParam)
{
	return handler ? handler(hwnd, msg, wParam, lParam) : 0;
}

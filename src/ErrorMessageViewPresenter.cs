/*
 * Toast-style message drawn with immediate-mode GUI. Show measures the text, centers a window near
 * the bottom of the screen sized to it, and starts a 3-second timer. OnGUI checks that timer on
 * each GUI pass and hides the message once it runs out. Start must run first, because it creates
 * the font style that Show measures with and the rects that ResizeRect adjusts.
 */
using UnityEngine;

public class ErrorMessageViewPresenter : MonoBehaviour
{
    private int widthScreen;
    private int heightScreen;
    private bool isVisible;
    private string message;
    private static int DPL = 8;
    private System.DateTime startShowTime;
    private Rect textRect;
    private Rect windowRect;
    private GUIStyle fontStyle;

    void Start ()
    {
        widthScreen = Screen.width;
        heightScreen = Screen.height;
        fontStyle = new GUIStyle();
        // Font size scales with screen height, e.g. 1080 / 50 = 21 in integer division.
        fontStyle.fontSize = heightScreen / 50;
        fontStyle.alignment = TextAnchor.UpperCenter;
        fontStyle.normal.textColor = Color.white;
        Debug.Log("Width = "+widthScreen);
        Debug.Log("Height = "+heightScreen);

        // Default placement starts a tenth of the width from the left and 150 pixels above the
        // bottom, spanning eight tenths of the width; Show later overrides x, width and height.
        windowRect = new Rect (
            widthScreen / 10,
            heightScreen - 150,
            DPL * widthScreen / 10,
            120);
        textRect = new Rect (
            5, 
            20, 
            -5 + DPL * widthScreen / 10,
            60);
    }

    void OnGUI()
    {
        if (isVisible) {
            windowRect = GUI.Window (2, windowRect, DoMyWindow, "");
            if ((System.DateTime.Now - startShowTime).TotalMilliseconds > 3000) {
                isVisible = false;
            }
        }
    }

    void DoMyWindow(int windowID) {
        GUI.Label (textRect, message, fontStyle);
    }

    public void Show(string text) {
        Vector2 theSize = fontStyle.CalcSize(new GUIContent(text));
        Debug.Log (""+theSize.x+" "+theSize.y);
        ResizeRect ((int)theSize.y, (int)theSize.x);

        message = text;
        startShowTime = System.DateTime.Now;
        isVisible = true;
    }

    public void Hide() {
        isVisible = false;
    }

    private void ResizeRect(int height, int width) {
        // This centers the window: with screen width 1080 and text width 300, the width becomes
        // 320 and x becomes 540 - 150 - 10 = 380, so the window spans 380 to 700.
        windowRect.x = widthScreen/2 - width/2 - 10;
        windowRect.width = width+20;
        windowRect.height = height+30;
        textRect.x = 10;
        textRect.width = width;
        textRect.height = height+5;
    }

    private int GetRows(string message) {
        return message.Split(new char[]{'\n'}).Length+1;
    }

    private int GetMaxCols(string message) {
        // Returns the length of the longest line.
        string[] strM = message.Split(new char[]{'\n'});
        if (strM.Length == 0) return message.Length;
        int max = strM[0].Length;
        for (int i = 0; i < strM.Length; ++i)
        {
            int tmp = strM[i].Length;
            if (tmp > max) {
                max = tmp;
            }
        }
        return max;
    }
}

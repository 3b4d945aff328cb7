/*
 * Collects every Unity log message into a static text buffer, newest first, and draws it in an
 * on-screen text area toggled with Ctrl+backquote. Messages are captured only between OnEnable and
 * OnDisable.
 */
using UnityEngine;







namespace DebugStuff{
public class Debugger : MonoBehaviour
{
    static string myLog = "";
    private string output;
    private string stack;
    private bool display;
    void OnEnable()
     {
         Application.logMessageReceived += Log;
     }
 
     void OnDisable()
     {
         Application.logMessageReceived -= Log;
     }

    void Update(){
    if (Input.GetKeyDown(KeyCode.BackQuote) && Input.GetKey(KeyCode.LeftControl)) {
      display = !display;
    }
  }
 
     public void Log(string logString, string stackTrace, LogType type)
     {
         output = logString;
         stack = stackTrace;
         myLog = output + "\n" + myLog;
         // Because new messages are prepended, trimming to the first 4000 characters drops the
         // oldest entries once the buffer passes 5000.
         if (myLog.Length > 5000)
         {
             myLog = myLog.Substring (0, 4000);
         }
     }

     void OnGUI() {
         
         

        if (display){
            GUI.TextArea(new Rect(10, 10, Screen.width / 2f, Screen.height / 1.5f), myLog);
         }
     }
 }
}

/*
 * One entry of the error list: the message, its time (HH:mm:ss) and the stack trace that
 * LogSave_Click writes to LogInformation.txt.
 */
namespace _5904_ConfigurationTool
{
    public class LogInformation
    {
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Time { get; set; }
    }
}

/*
 * Plain notification record whose id, type, subject, message and severity are all strings.
 */
using System;


namespace LormeBex.Model
{
    public class PowerCommandNotification
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string Severity { get; set; }
    }
}

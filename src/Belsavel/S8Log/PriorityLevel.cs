/*
 * Log priority levels in steps of 100 from 0 to 800; EMERG and FATAL share the value 0, so they
 * compare equal.
 */
namespace Belsavel.S8Log
{
    public enum PriorityLevel
    {
        EMERG = 0,
        FATAL = 0,
        ALERT = 100,
        CRIT = 200,
        ERROR = 300,
        WARN = 400,
        NOTICE = 500,
        INFO = 600,
        DEBUG = 700,
        NOTSET = 800
    }
}

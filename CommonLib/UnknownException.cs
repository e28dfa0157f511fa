using System;

namespace CommonLib
{
    /// <summary>
    /// Непредвиденная ошибка: при создании записывается в журнал программы.
    /// </summary>
    public class UnknownException : Exception
    {
        public UnknownException(Exception inner)
            : base(inner == null ? "Unknown error" : inner.Message, inner)
        {
            ApplicationLogger.Log("Error: " + inner);
        }
    }
}

/*
 * Extension methods shared by the OCR engines: the message of an exception with the messages of its
 * inner exceptions, and the Description attribute of an enum value (its name when it has none).
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Common.Functions
{
    public static class FunctionsExt
    {
        public static string ToErrorMsg(this Exception ex)
        {
            string msg = ex.Message;
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                msg += " -> " + inner.Message;
            return msg;
        }

        public static string DescriptionAttr(this Enum value)
        {
            string name = value.ToString();
            var attr = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return attr == null ? name : attr.Description;
        }
    }
}

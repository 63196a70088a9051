// Stands in for the BelveNex host: the errors a step raises, each with a numeric code.
using System;

namespace BelveNex.Plugins
{
    public class BelveNexException : Exception
    {
        public BelveNexException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// An error of the plug-in's own, coded by one of its enums. Arguments, when given, fill the
    /// message's placeholders.
    /// </summary>
    public class ActivityException : BelveNexException
    {
        public ActivityException(Enum code, string message, params object[] args)
            : base(Convert.ToInt32(code), args.Length == 0 ? message : string.Format(message, args))
        {
        }
    }

    public class ActionNotSupportedException : BelveNexException
    {
        public ActionNotSupportedException()
            : base(1000, "The step is not supported.")
        {
        }
    }

    public class MissingRequiredParameterException : BelveNexException
    {
        public MissingRequiredParameterException()
            : base(1001, "A required parameter is missing.")
        {
        }

        public MissingRequiredParameterException(string parameter)
            : base(1001, string.Format("The required parameter '{0}' is missing.", parameter))
        {
        }
    }

    public class VariableNotFoundException : BelveNexException
    {
        public VariableNotFoundException()
            : base(1002, "The variable does not exist.")
        {
        }
    }

    public class VariableUpdateException : BelveNexException
    {
        public VariableUpdateException()
            : base(1003, "The variable could not be updated.")
        {
        }
    }

    public class SessionInUseException : BelveNexException
    {
        public SessionInUseException()
            : base(1004, "The session is already in use.")
        {
        }
    }

    public class SessionNotFoundException : BelveNexException
    {
        public SessionNotFoundException()
            : base(1005, "The session does not exist.")
        {
        }
    }

    public class DatasetPopulationException : BelveNexException
    {
        public DatasetPopulationException()
            : base(1006, "The dataset could not be populated.")
        {
        }
    }
}

/*
 * Defines a serializable application exception that carries an error code, a severity level,
 * optional System and Solution strings, arbitrary owner data and a Snowden flag alongside the
 * message. Most public constructors only fill in defaults (null strings, NotSet level, Snowden
 * true) and forward to one of two worker constructors, one with an inner exception and one
 * without. Each worker also records the current process command line as Application. GetObjectData
 * and the serialization constructors must agree on the key names OwnerData, ErrorCode,
 * ExceptionLevel, System, Solution and Snowden for a round trip to restore state.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [Serializable]
    public class SOLRITRAApplicationException : ApplicationException
    {
        #region Constructors    
        /// <summary>
        /// The overloads from here down to the inner-exception group forward to the worker below.
        /// Where an argument is not passed they supply NotSet for the level, null for the strings
        /// and true for snowden, and OwnerData stays null on this path.
        /// </summary>
        public SOLRITRAApplicationException(string message, bool snowden)
            : this(message, (string)null, SOLRITRAExceptionLevel.NotSet, (String)null, (String)null, snowden)
        { }

        public SOLRITRAApplicationException(string message, SOLRITRAExceptionLevel exceptionLevel)
            : this(message, (String)null, exceptionLevel, (String)null, (String)null, true)
        { }

        public SOLRITRAApplicationException(string message, SOLRITRAExceptionLevel exceptionLevel, bool snowden)
            : this(message, (String)null, exceptionLevel, (String)null, (String)null, snowden)
        { }

        public SOLRITRAApplicationException(string message, string errorCode)
            : this(message, errorCode, SOLRITRAExceptionLevel.NotSet, (String)null, (String)null, true)
        { }

        public SOLRITRAApplicationException(string message, string errorCode, bool snowden)
            : this(message, errorCode, SOLRITRAExceptionLevel.NotSet, (String)null, (String)null, snowden)
        { }

        public SOLRITRAApplicationException(string message, string errorCode, SOLRITRAExceptionLevel exceptionLevel)
            : this(message, errorCode, exceptionLevel, (String)null, (String)null, true)
        { }

        public SOLRITRAApplicationException(string message, string errorCode, SOLRITRAExceptionLevel exceptionLevel, bool snowden)
            : this(message, errorCode, exceptionLevel, (String)null, (String)null, snowden)
        { }

        /// <summary>
        /// The argument order here is message, System, Solution, errorCode, while the worker takes
        /// errorCode first, so callers passing four strings positionally must follow this order.
        /// </summary>
        public SOLRITRAApplicationException(string message, string System, string Solution, string errorCode)
            : this(message, errorCode, SOLRITRAExceptionLevel.NotSet, System, Solution, true)
        { }

        public SOLRITRAApplicationException(string message, string System, string Solution, string errorCode, bool snowden)
            : this(message, errorCode, SOLRITRAExceptionLevel.NotSet, System, Solution, snowden)
        { }

        /// <summary>
        /// This is the worker for overloads without an inner exception; it sets fields directly and
        /// never assigns _ownerData, so OwnerData is null unless set later.
        /// </summary>
        public SOLRITRAApplicationException(string message, string errorCode, SOLRITRAExceptionLevel exceptionLevel, string System, string Solution, bool snowden)
            : base(message)
        {
            // This goes through the virtual ErrorCode setter, so an override in a derived class
            // runs here, before the derived constructor body.
            this.ErrorCode = errorCode;
            _exceptionLevel = exceptionLevel;
            _system = System;
            _solution = Solution;
            _snowden = snowden;
            // Application is taken from the running process at construction time, not from any
            // argument.
            _application = CurrentApplication();
        }

        /// <summary>
        /// The inner-exception overloads forward to the worker below; those without an errorCode
        /// pass null, and those without a level pass NotSet.
        /// </summary>
        public SOLRITRAApplicationException(string message, Exception innerException, string errorCode)
            : this(message, innerException, null, null, null, errorCode, SOLRITRAExceptionLevel.NotSet, true)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string errorCode, bool snowden)
            : this(message, innerException, null, null, null, errorCode, SOLRITRAExceptionLevel.NotSet, snowden)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, SOLRITRAExceptionLevel exceptionLevel)
            : this(message, innerException, null, null, null, null, exceptionLevel, true)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, SOLRITRAExceptionLevel exceptionLevel, bool snowden)
            : this(message, innerException, null, null, null, null, exceptionLevel, snowden)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, object ownerData)
            : this(message, innerException, null, null, ownerData, null, SOLRITRAExceptionLevel.NotSet, true)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, object ownerData, bool snowden)
            : this(message, innerException, null, null, ownerData, null, SOLRITRAExceptionLevel.NotSet, snowden)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData)
            : this(message, innerException, System, Solution, ownerData, null, SOLRITRAExceptionLevel.NotSet, true)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData, bool snowden)
            : this(message, innerException, System, Solution, ownerData, null, SOLRITRAExceptionLevel.NotSet, snowden)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData, string errorCode)
            : this(message, innerException, System, Solution, ownerData, errorCode, SOLRITRAExceptionLevel.NotSet, true)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData, string errorCode, bool snowden)
            : this(message, innerException, System, Solution, ownerData, errorCode, SOLRITRAExceptionLevel.NotSet, snowden)
        { }

        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData, string errorCode, SOLRITRAExceptionLevel exceptionLevel)
            : this(message, innerException, System, Solution, ownerData, errorCode, exceptionLevel, true)
        { }

        /// <summary>
        /// Unlike the other worker, this one stores ownerData. The parameters named System and
        /// Solution hide the properties, hence the this. qualifiers.
        /// </summary>
        public SOLRITRAApplicationException(string message, Exception innerException, string System, string Solution, object ownerData, string errorCode, SOLRITRAExceptionLevel exceptionLevel, bool snowden)
            : base(message, innerException)
        {
            _ownerData = ownerData;
            this.System = System;
            this.Solution = Solution;
            this.ErrorCode = errorCode;
            this.Application = CurrentApplication();
            _exceptionLevel = exceptionLevel;
            _snowden = snowden;
        }

        /// <summary>
        /// This is the standard deserialization entry point. It pulls System, Solution and Snowden
        /// out of the stream and passes them on as arguments, so all six saved values are restored.
        /// GetBoolean throws if the Snowden entry is absent.
        /// </summary>
        public SOLRITRAApplicationException(SerializationInfo info, StreamingContext context)
            : this(info, context, info.GetString("System"), info.GetString("Solution"), info.GetBoolean("Snowden"))
        { }

        /// <summary>
        /// It passes null for System and Solution, so any values stored in the stream under those
        /// keys are discarded.
        /// </summary>
        public SOLRITRAApplicationException(SerializationInfo info, StreamingContext context, bool snowden)
            : this(info, context, null, null, snowden)
        { }

        /// <summary>
        /// It uses the caller's System and Solution and forces snowden to true, whatever value was
        /// stored.
        /// </summary>
        public SOLRITRAApplicationException(SerializationInfo info, StreamingContext context, string System, string Solution)
            : this(info, context, System, Solution, true)
        { }

        public SOLRITRAApplicationException(SerializationInfo info, StreamingContext context, string System, string Solution, bool snowden)
            : base(info, context)
        {
            // The three values read here come from the stream in every serialization path; System,
            // Solution and snowden come from the parameters instead.
            _ownerData = info.GetValue("OwnerData", typeof(object));
            this.ErrorCode = info.GetString("ErrorCode");
            _exceptionLevel = (SOLRITRAExceptionLevel)info.GetValue("ExceptionLevel", typeof(SOLRITRAExceptionLevel));
            this.System = System;
            this.Solution = Solution;
            // Application is not serialized, so after deserialization it holds the command line of
            // the process doing the reading, not of the one that created the exception.
            this.Application = CurrentApplication();
            _snowden = snowden;
        }

        /// <summary>
        /// Neither this nor the message-only constructor sets Application, ErrorCode or OwnerData;
        /// the level and snowden fall back to their field initializers, NotSet and true.
        /// </summary>
        public SOLRITRAApplicationException()
        { }

        public SOLRITRAApplicationException(string message) : base(message)
        { }

        private static string CurrentApplication()
        {
            // This needs global:: because inside this class the name System resolves to the System
            // property, not the namespace.
            return global::System.Environment.CommandLine;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data (message, inner exception, stack) is written first; the keys added
            // after it are exactly the ones the constructors above read back, so renaming any of
            // them breaks deserialization.
            base.GetObjectData(info, context);
            info.AddValue("OwnerData", _ownerData);
            info.AddValue("ErrorCode", this.ErrorCode);
            info.AddValue("ExceptionLevel", _exceptionLevel);
            info.AddValue("System", _system);
            info.AddValue("Solution", _solution);
            info.AddValue("Snowden", _snowden);
        }
        #endregion

        #region Properties
        private object _ownerData;
        public object OwnerData
        {
            get { return _ownerData; }
            set { _ownerData = value; }
        }

        private string _solution;
        public string Solution
        {
            get { return _solution; }
            set { _solution = value; }
        }

        private string _system;
        public string System
        {
            get { return _system; }
            set { _system = value; }
        }

        private string _application;
        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }

        /// <summary>
        /// The property is virtual, so a derived type can change how the code is stored; the
        /// constructors assign it through this property, not through a backing field.
        /// </summary>
        public virtual string ErrorCode { get; set; }
        #endregion

        #region ExceptionLevel
        /// <summary>
        /// The initializer matters for the parameterless and message-only constructors, which do
        /// not assign the level.
        /// </summary>
        private SOLRITRAExceptionLevel _exceptionLevel = SOLRITRAExceptionLevel.NotSet;
        public SOLRITRAExceptionLevel ExceptionLevel
        {
            get { return _exceptionLevel; }
            set { _exceptionLevel = value; }
        }
        #endregion

        #region Snowden
        /// <summary>
        /// It defaults to true, and every overload without a snowden argument also passes true.
        /// False therefore arises only when requested explicitly, restored from a stream or set
        /// through the property.
        /// </summary>
        private bool _snowden = true;
        public bool Snowden
        {
            get { return _snowden; }
            set { _snowden = value; }
        }
        #endregion        
    }
}

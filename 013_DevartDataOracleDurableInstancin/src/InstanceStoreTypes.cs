using System;
using System.Globalization;
using System.Runtime.DurableInstancing;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Devart.Data.Oracle.DurableInstancing
{
    /// <summary>
    /// Outcome of a store command, as InstanceExceptionFactory maps it to an exception. The zero
    /// value means the command succeeded.
    /// </summary>
    internal enum InstanceErrorKind
    {
        None = 0,
        InstanceNotReady,
        InstanceLocked,
        KeyCollision,
        KeyNotReady,
        InstanceCollision,
        LockLost,
        InstanceComplete,
        KeyComplete,
        LockNotOwned,
        PersistenceError,
        UnexpectedError,
        CommandFailed,
        Timeout,
        Ignored
    }

    /// <summary>
    /// The XML namespace in which the store's own commands are named.
    /// </summary>
    internal static class CommandNames
    {
        public static readonly XNamespace Namespace = XNamespace.Get("urn:Devart.Data.Oracle.DurableInstancing/command");
    }

    /// <summary>
    /// How long an instance lock held by the store stays valid: it runs from its creation for the
    /// given duration.
    /// </summary>
    internal sealed class LockLifetime
    {
        private readonly DateTime expiresAt;

        public LockLifetime(TimeSpan duration)
        {
            expiresAt = DateTime.UtcNow + duration;
        }

        public TimeSpan GetRemainingTime()
        {
            return expiresAt - DateTime.UtcNow;
        }
    }

    /// <summary>
    /// A store command on an instance did not finish in time. The timeout is given in milliseconds.
    /// </summary>
    [Serializable]
    internal class InstanceTimeoutException : InstancePersistenceCommandException
    {
        public InstanceTimeoutException(XName commandName, Guid instanceId, long timeout)
            : base(commandName, instanceId, string.Format(CultureInfo.InvariantCulture,
                "The command {0} on instance {1} timed out after {2} ms.", commandName, instanceId, timeout), null)
        {
        }

        protected InstanceTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

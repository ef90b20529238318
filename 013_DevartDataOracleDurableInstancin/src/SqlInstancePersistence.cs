/*
 * Defines three persistence commands that carry only a name built in CommandNames.Namespace, and
 * turns an InstanceErrorKind plus command name and instance id into the matching
 * System.Runtime.DurableInstancing exception. CreateExceptionIfFailed screens out the enum's
 * default value before delegating to CreateException. A LockLifetime extension also reports
 * whether a lock has run out.
 */
using System;
using System.Runtime.DurableInstancing;
using System.Xml.Linq;

namespace Devart.Data.Oracle.DurableInstancing
{
    /// <summary>
    /// Carries no payload of its own; the base class receives only the command's XName, which is
    /// what identifies it.
    /// </summary>
    internal sealed class DetectActivatableWorkflowsCommand : InstancePersistenceCommand
    {
        public DetectActivatableWorkflowsCommand()
          : base(CommandNames.Namespace.GetName("DetectActivatableWorkflows"))
        {
        }
    }

    internal sealed class DetectRunnableInstancesCommand : InstancePersistenceCommand
    {
        public DetectRunnableInstancesCommand()
          : base(CommandNames.Namespace.GetName("DetectRunnableInstances"))
        {
        }
    }

    internal static class InstanceExceptionFactory
    {
        /// <summary>
        /// Returns null when errorKind equals the enum's default (zero) value, which is treated as
        /// success; any other kind goes to CreateException, which can itself still return null for
        /// Ignored.
        /// </summary>
        public static Exception CreateExceptionIfFailed(XName commandName, InstanceErrorKind errorKind, Guid instanceId)
        {
            Exception result = null;
            if (errorKind != default(InstanceErrorKind))
            {
                result = InstanceExceptionFactory.CreateException(commandName, errorKind, instanceId);
            }
            return result;
        }

        public static Exception CreateException(XName commandName, InstanceErrorKind errorKind, Guid instanceId)
        {
            // LockNotOwned and LockLost both produce InstanceLockLostException, and
            // PersistenceError and UnexpectedError both produce a bare
            // InstancePersistenceException, so callers cannot tell those pairs apart by exception
            // type.
            InstanceErrorKind kind = errorKind;
            switch (kind)
            {
                case InstanceErrorKind.InstanceNotReady:
                    return new InstanceNotReadyException(commandName, instanceId);
                case InstanceErrorKind.InstanceLocked:
                    return new InstanceLockedException(commandName, instanceId);
                case InstanceErrorKind.KeyCollision:
                    // The instance id is wrapped as the colliding key, and both instance-id
                    // arguments are passed as Guid.Empty.
                    return new InstanceKeyCollisionException(commandName, Guid.Empty, new InstanceKey(instanceId), Guid.Empty);
                case InstanceErrorKind.KeyNotReady:
                    return new InstanceKeyNotReadyException(commandName, new InstanceKey(instanceId));
                case InstanceErrorKind.InstanceCollision:
                    return new InstanceCollisionException(commandName, instanceId);
                case InstanceErrorKind.LockLost:
                    return new InstanceLockLostException(commandName, instanceId);
                case InstanceErrorKind.InstanceComplete:
                    return new InstanceCompleteException(commandName, instanceId);
                case InstanceErrorKind.KeyComplete:
                    return new InstanceKeyCompleteException(commandName, new InstanceKey(instanceId));
                case InstanceErrorKind.LockNotOwned:
                    return new InstanceLockLostException(commandName, instanceId);
                case InstanceErrorKind.PersistenceError:
                    return new InstancePersistenceException();
                case InstanceErrorKind.UnexpectedError:
                    return new InstancePersistenceException();
                case InstanceErrorKind.CommandFailed:
                    return new InstancePersistenceCommandException();
                case InstanceErrorKind.Timeout:
                    return new InstanceTimeoutException(commandName, instanceId, 0L);
                // Ignored is the only listed kind that yields no exception, so callers must allow
                // for a null result.
                case InstanceErrorKind.Ignored:
                    return null;
                // Any kind not listed above falls back to a generic command exception.
                default:
                    return new InstancePersistenceCommandException();
            }
        }

        /// <summary>
        /// A lock counts as expired once remaining time is zero or negative, so exactly 0 seconds
        /// left already returns true.
        /// </summary>
        public static bool IsExpired(this LockLifetime lockLifetime)
        {
            return lockLifetime.GetRemainingTime() <= TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Like the two detection commands, a name-only command with no payload.
    /// </summary>
    internal sealed class ExtendLockCommand : InstancePersistenceCommand
    {
        public ExtendLockCommand()
          : base(CommandNames.Namespace.GetName("ExtendLock"))
        {
        }
    }
}

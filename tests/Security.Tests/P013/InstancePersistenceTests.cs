using System;
using System.Runtime.DurableInstancing;
using System.Xml.Linq;
using Devart.Data.Oracle.DurableInstancing;
using Xunit;

namespace Security.Tests.P013
{
	public class InstancePersistenceTests
	{
		static readonly XName Command = CommandNames.Namespace.GetName("ExtendLock");
		static readonly Guid Id = Guid.NewGuid();

		[Fact]
		public void ExceptionFactoryMapsEachErrorKindToItsException()
		{
			var expected = new (InstanceErrorKind, Type)[]
			{
				(InstanceErrorKind.InstanceNotReady, typeof(InstanceNotReadyException)),
				(InstanceErrorKind.InstanceLocked, typeof(InstanceLockedException)),
				(InstanceErrorKind.KeyCollision, typeof(InstanceKeyCollisionException)),
				(InstanceErrorKind.KeyNotReady, typeof(InstanceKeyNotReadyException)),
				(InstanceErrorKind.InstanceCollision, typeof(InstanceCollisionException)),
				(InstanceErrorKind.LockLost, typeof(InstanceLockLostException)),
				(InstanceErrorKind.InstanceComplete, typeof(InstanceCompleteException)),
				(InstanceErrorKind.KeyComplete, typeof(InstanceKeyCompleteException)),
				(InstanceErrorKind.LockNotOwned, typeof(InstanceLockLostException)),
				(InstanceErrorKind.PersistenceError, typeof(InstancePersistenceException)),
				(InstanceErrorKind.UnexpectedError, typeof(InstancePersistenceException)),
				(InstanceErrorKind.CommandFailed, typeof(InstancePersistenceCommandException)),
				(InstanceErrorKind.Timeout, typeof(InstanceTimeoutException)),
				((InstanceErrorKind)99, typeof(InstancePersistenceCommandException)),
			};
			foreach (var (kind, type) in expected)
			{
				Exception e = InstanceExceptionFactory.CreateExceptionIfFailed(Command, kind, Id);
				Assert.Equal(type, e.GetType());
				if (e is InstancePersistenceCommandException ce && kind != InstanceErrorKind.CommandFailed && kind != (InstanceErrorKind)99)
					Assert.Equal(Command, ce.CommandName);
			}
			Assert.Equal(Id, ((InstanceLockedException)InstanceExceptionFactory.CreateException(Command, InstanceErrorKind.InstanceLocked, Id)).InstanceId);
			Assert.Equal(Id, ((InstanceKeyNotReadyException)InstanceExceptionFactory.CreateException(Command, InstanceErrorKind.KeyNotReady, Id)).InstanceKey.Value);
			Assert.Equal(Id, ((InstanceTimeoutException)InstanceExceptionFactory.CreateException(Command, InstanceErrorKind.Timeout, Id)).InstanceId);
			// Success and Ignored give no exception.
			Assert.Null(InstanceExceptionFactory.CreateExceptionIfFailed(Command, default(InstanceErrorKind), Id));
			Assert.Null(InstanceExceptionFactory.CreateExceptionIfFailed(Command, InstanceErrorKind.Ignored, Id));
		}

		[Fact]
		public void CommandsCarryTheirNamesInTheStoreNamespace()
		{
			Assert.Equal(CommandNames.Namespace + "DetectActivatableWorkflows", new DetectActivatableWorkflowsCommand().Name);
			Assert.Equal(CommandNames.Namespace + "DetectRunnableInstances", new DetectRunnableInstancesCommand().Name);
			Assert.Equal(CommandNames.Namespace + "ExtendLock", new ExtendLockCommand().Name);
		}

		[Fact]
		public void LockExpiresWhenNoTimeIsLeft()
		{
			Assert.False(new LockLifetime(TimeSpan.FromMinutes(1)).IsExpired());
			Assert.True(new LockLifetime(TimeSpan.Zero).IsExpired());
		}
	}
}

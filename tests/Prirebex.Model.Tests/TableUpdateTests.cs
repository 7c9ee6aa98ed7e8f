/*
 * Checks the update-bracketing helpers around ILockable models and the decoding of engine change
 * notifications. Lock calls BeginUpdate at once and EndUpdate on the first dispose only. LazyLock
 * defers both the model's creation and its lock until Model is first read. TableUpdate compares by
 * value.
 */
using System;
using Moq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class TableUpdateTests
    {
        [Fact]
        public void LockBracketsTheBatchOnce()
        {
            var model = new Mock<ILockable>();
            var handle = model.Object.Lock();
            model.Verify(m => m.BeginUpdate(), Times.Once);
            model.Verify(m => m.EndUpdate(), Times.Never);

            handle.Dispose();
            // A second Dispose is a no-op, so EndUpdate still runs once.
            handle.Dispose();
            model.Verify(m => m.EndUpdate(), Times.Once);
        }

        [Fact]
        public void LazyLockLocksOnlyWhatIsUsed()
        {
            var model = new Mock<ILockable>();
            var created = 0;
            using (var unused = TableUpdateLock.LazyLock(() => { created++; return model.Object; }))
            {
            }
            // Model was never read, so the factory never ran and nothing was locked.
            Assert.Equal(0, created);

            using (var used = TableUpdateLock.LazyLock(() => { created++; return model.Object; }))
            {
                // Repeated reads return the cached model; the factory runs once, giving one
                // Begin/End pair.
                Assert.Same(used.Model, used.Model);
            }
            Assert.Equal(1, created);
            model.Verify(m => m.BeginUpdate(), Times.Once);
            model.Verify(m => m.EndUpdate(), Times.Once);

            var broken = TableUpdateLock.LazyLock<ILockable>(() => null);
            Assert.Throws<InvalidOperationException>(() => broken.Model);
        }

        [Fact]
        public void EngineNotificationDecodesRowAndColumn()
        {
            // The expected row 123 and column 45 match 1230045 read as 123 × 10000 + 45.
            var update = new TableUpdate(0x1003, 1230045);
            Assert.Equal((RpUpdateType.Selections, 123, 45), (update.UpdateType, update.Row, update.Column));
            // Omitting the column is equal to passing 0, because TableUpdate compares by value.
            Assert.Equal(new TableUpdate(RpUpdateType.Value, 5, 0), new TableUpdate(RpUpdateType.Value, 5));
        }
    }
}

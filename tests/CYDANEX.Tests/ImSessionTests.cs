/*
 * Checks that ImSession, reached both through IImSession and directly, puts the newest IM first
 * and keeps the timestamp passed to the two-argument addIM.
 */
using System;
using Xunit;

namespace CYDANEX.Tests
{
    public class ImSessionTests
    {
        [Fact]
        public void ImSession_KeepsNewestImFirst()
        {
            ImSession session = new ImSession();
            IImSession ims = session;
            DateTime time = new DateTime(2006, 5, 4, 3, 2, 1);
            ims.sender = "buddy";
            ims.addIM("first");
            session.addIM("second", time);

            Assert.Equal("buddy", ims.sender);
            Assert.Equal(2, ims.Count);
            IIM newest = ims.getAt(0);
            Assert.Equal("second", newest.im);
            Assert.Equal(time, newest.timeStamp);
            Assert.Equal("first", ims.getAt(1).im);
            // Index Count is one past the oldest IM, so it must throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => ims.getAt(ims.Count));
        }
    }
}

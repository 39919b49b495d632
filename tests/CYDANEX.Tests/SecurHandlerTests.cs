/*
 * Calls SecurHandler through the SDK's IAolSecuID interface and checks the exact ID string it
 * returns.
 */
using AOLCLIENTLib;
using Xunit;

namespace CYDANEX.Tests
{
    public class SecurHandlerTests
    {
        [Fact]
        public void SecurHandler_AnswersTheSdkWithItsId()
        {
            IAolSecuID secuID = new SecurHandler();

            Assert.Equal("YOUR-SECURITY-ID", secuID.SecuNotification());
        }
    }
}

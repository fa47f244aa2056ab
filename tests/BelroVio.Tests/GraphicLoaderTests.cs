/*
 * Drives GraphicLoader against the LicenceServer stub, which refuses every message. Failures are
 * expected to arrive through the Error event, not as exceptions. The tests also check the loader's
 * symmetrical cipher and its random fill without any server.
 */
using System;
using System.Linq;
using System.Threading;
using BelroVio.Stubs;
using Xunit;

namespace BelroVio.Tests
{
    public class GraphicLoaderTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test first points GraphicLoader's
        /// static ServerHost at this machine, where the stub listens.
        /// </summary>
        public GraphicLoaderTests()
        {
            GraphicLoader.ServerHost = "localhost";
        }

        [Fact]
        public void ServerRefusalReachesErrorAndNeverConnectsOrLogsIn()
        {
            LicenceServer server = new LicenceServer();
            server.Start();
            try
            {
                GraphicLoader loader = new GraphicLoader();
                // An AutoResetEvent clears itself after each successful WaitOne, so the second
                // wait passes only on a new Error raised after Login.
                AutoResetEvent errorRaised = new AutoResetEvent(false);
                bool connected = false, loggedIn = false;
                loader.Error += message => errorRaised.Set();
                loader.Connected += (sender, e) => connected = true;
                loader.LoggedIn += (sender, e) => loggedIn = true;

                Assert.True(loader.CanConnect());
                loader.Connect();
                // Error may come after Connect returns, so the test waits up to ten seconds for it
                // instead of checking at once.
                Assert.True(errorRaised.WaitOne(10000));
                loader.Login("user", "password");
                Assert.True(errorRaised.WaitOne(10000));
                Assert.False(connected);
                Assert.False(loggedIn);
                loader.Disconnect();
            }
            finally
            {
                // Stopping the listener in finally frees the port even when an assertion fails, so
                // later tests can start another server on it.
                server.Stop();
            }
        }

        [Fact]
        public void SendWithoutConnectionRaisesNotConnected()
        {
            GraphicLoader loader = new GraphicLoader();
            string error = null;
            loader.Error += message => error = message;
            // Connect was never called, so Send must report through Error instead of throwing. The
            // check right after it shows the handler ran before Send returned.
            loader.Send("LOG;user;password");
            Assert.Equal("Not connected.", error);
        }

        [Fact]
        public void SymmetricalCipherRoundTripsAndFillIsUppercase()
        {
            GraphicLoader loader = new GraphicLoader();
            // The encrypt and decrypt below use this same loader after the refresh, so they share
            // whatever it set up.
            loader.RefreshTempSymmetricalData();
            Assert.Equal("ValidateGUID;abc", loader.SymmetricalDecrypt(loader.SymmetricalEncrypt("ValidateGUID;abc")));

            byte[] filled = loader.RandomFillByteArray(new byte[64]);
            Assert.Equal(64, filled.Length);
            // (byte)'A' is 65 and (byte)'Z' is 90, so every one of the 64 bytes must be an
            // uppercase ASCII letter.
            Assert.All(filled, b => Assert.InRange(b, (byte)'A', (byte)'Z'));
        }
    }
}

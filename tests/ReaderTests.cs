/*
 * Tests the reader against pseudo-terminal pairs created by socat. Each test starts devices,
 * points the reader at a port and writes to the paired end. It then takes reported lines from a
 * blocking queue fed by dataReceived. Dispose stops the reader and kills every started device
 * process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Lokalizator
{
    // The reader's fields are static: its tests stay in one class, which runs them one at a time.
    public class ReaderTests : IDisposable
    {
        reader m_reader = new reader();
        BlockingCollection<string> m_received = new BlockingCollection<string>();
        List<Process> m_devices = new List<Process>();

        public ReaderTests()
        {
            // Each reported line is queued, so tests can wait for it with a timeout instead of
            // polling.
            m_reader.dataReceived += m_received.Add;
        }

        public void Dispose()
        {
            m_reader.stop();
            m_devices.ForEach(device => device.Kill());
        }

        // A stand-in device: it sends what is written to its port's name with "-in".
        string device(string name)
        {
            string port = "/tmp/lokalizator-" + name;
            // Removes leftover links from an earlier run, so the wait below only sees the new
            // socat's links.
            File.Delete(port);
            File.Delete(port + "-in");
            m_devices.Add(Process.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={0}-in", port)));
            // socat creates the links asynchronously, so returning before both exist could hand
            // the test a missing path.
            while (!File.Exists(port) || !File.Exists(port + "-in"))
            {
                Thread.Sleep(50);
            }
            return port;
        }

        void read(string port)
        {
            m_reader.start(port);
            // The pause lets the reader open the port before the test writes to it.
            Thread.Sleep(1000);
        }

        string next(int timeout = 5000)
        {
            string line;
            // On timeout TryTake leaves line null, which tests use to assert that nothing arrived.
            m_received.TryTake(out line, timeout);
            return line;
        }

        [Fact]
        public void startReportsEachNonEmptyLine()
        {
            string port = device("gps1");
            m_reader.start(port);
            read(port);
            File.WriteAllText(port + "-in", "$GPGGA,1\n\n$GPRMC,2\n");
            Assert.Equal("$GPGGA,1", next());
            Assert.Equal("$GPRMC,2", next());
            Assert.Equal("$GPRMC,2", reader.m_readed);
        }

        [Fact]
        public void stopThenStartReadsAnotherPort()
        {
            string first = device("gps1"), second = device("gps2");
            read(first);
            m_reader.stop();
            read(second);
            File.WriteAllText(first + "-in", "$GPGGA,1\n");
            File.WriteAllText(second + "-in", "$GPRMC,2\n");
            Assert.Equal("$GPRMC,2", next());
            // The line written to the first port must not be reported after stop.
            Assert.Null(next(1000));
        }

        [Fact]
        public void portThatCannotOpenReportsNothing()
        {
            m_reader.start("/tmp/lokalizator-none");
            Assert.Null(next(1000));
            m_reader.start("/tmp/lokalizator-none");
            m_reader.stop();
            string port = device("gps1");
            read(port);
            File.WriteAllText(port + "-in", "$GPGGA,1\n");
            Assert.Equal("$GPGGA,1", next());
        }
    }
}

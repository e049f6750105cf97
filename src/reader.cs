/*
 * Reads text lines from a serial port at 4800 baud on a background thread and passes each
 * non-empty line to dataReceived subscribers. start creates the port and thread, and stop clears
 * the run flag, closes the port and ends the thread. All of this state is static, so every
 * instance shares one port and one thread.
 */
using System.IO.Ports;

using System.Threading;

namespace Lokalizator
{
    public class reader
    {
        static Thread m_th = null;
        static bool m_run = false;

        static public string m_readed = "";
        static SerialPort m_serialPort = null;

        public delegate void DataReceivedEventHandler(string data);
        public event DataReceivedEventHandler dataReceived;

        public reader()
        {
        }

        public void start(string aport)
        {
            if (m_th == null || !m_th.IsAlive)
            {
                // An existing port is kept, so a new aport only takes effect after stop has
                // cleared m_serialPort.
                if (m_serialPort == null)
                {
                    m_serialPort = new SerialPort(aport, 4800);
                }

                m_th = new Thread(new ThreadStart(readLoop));
                m_th.Priority = ThreadPriority.AboveNormal;
                m_th.IsBackground = true;
            }
            // Set before Start so the loop's first check of m_run does not end the thread at once.
            m_run = true;

            if (!m_th.IsAlive)
            {
                m_th.Start();
            }
        }



        public void stop()
        {
            m_run = false;

            // Gives the loop half a second to see m_run cleared before the port is closed under
            // it.
            Thread.Sleep(500);
            if (m_serialPort != null)
            {
                m_serialPort.Close();
            }
            if (m_th != null)
            {
                m_th.Abort();
                m_th = null;
            }
            if (m_serialPort != null)
            {
                m_serialPort = null;
            }
        }

        private void readLoop()
        {
            bool err = false;
            try
            {
                m_serialPort.Open();
            }
            catch
            {
                err = true;
            }
            // If Open fails, the thread ends without any report, and a later start creates a new
            // thread.
            if (!err)
            {
                while (m_run)
                {
                    try
                    {
                        m_readed = m_serialPort.ReadLine();
                        if (m_readed == "")
                        {
                            Thread.Sleep(500);
                        }
                        else
                        {
                            // Handlers run on this reader thread, not on the thread that called
                            // start.
                            dataReceived?.Invoke(m_readed);
                        }
                    }
                    catch
                    {
                        Thread.Sleep(500);
                    }
                }
            }
        }
    }
}

/*
 * NUnit integration tests that talk to a real device on the port named COM1 through one shared
 * IRalmeTro connection, sending request messages and checking the replies. Each step builds a
 * request with RalmeTro_Message.CreateMessage, sends it with SendGaldeviaMessageSync, casts the
 * reply to RalmeTro_Message and asserts on its Header and DataUnit. The connection is opened once
 * before all tests and closed once after them, so both tests reuse it and run against whatever
 * state the device is left in. Most checks use unanchored regular expressions, so they pass if the
 * pattern occurs anywhere in the DataUnit.
 */
using System;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace RalmeTro
{
    [TestFixture]
    public class NUnitTest
    {
        /// <summary>
        /// Single connection shared by every test in the fixture; it is only valid between OpenCom
        /// and CloseCom.
        /// </summary>
        private IRalmeTro v1v2;

        /// <summary>
        /// Runs once before any test; if constructing or opening the connection throws, NUnit
        /// reports every test in the fixture as failed.
        /// </summary>
        [OneTimeSetUp]
        public void OpenCom()
        {
            v1v2 = new RalmeTro("COM1", false, true);
            v1v2.Open(false);
        }

        /// <summary>
        /// Runs once after all tests have finished, releasing the port for later runs.
        /// </summary>
        [OneTimeTearDown]
        public void CloseCom()
        {
            v1v2.Close();
        }

        [Test]
        public void Test_DoCom_GeneralInstructions()
        {
            // An empty DataUnit turns the message into a query; the reply must echo the V00 header
            // and carry exactly three characters beginning with "2".
            RalmeTro_Message m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.V00, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.V00));
            Assert.IsTrue(m.DataUnit.StartsWith("2") && m.DataUnit.Length == 3);

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.Y00, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.Y00));
            Assert.IsTrue(m.DataUnit.Equals("0"));

            // F00 with a value sets it, and the device is expected to echo the value back; the
            // next query depends on this write having taken effect.
            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.F00, "150"), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.F00));
            Assert.IsTrue(m.DataUnit.Equals("150"));

            //Überprüfe ob setzte Wert auch zurückgegeben
            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.F00, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.F00));
            Assert.IsTrue(m.DataUnit.Equals("150"));

            //Überprüfe ob bei ungültigem Wert nicht der gesendete Wert zurückgegeben
            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.F00, "Kuno"), Priority.normal);

            // Prints the framed reply (SOH, header, data, checksum, ETB) so the value returned for
            // the rejected input is visible in the test output.
            Console.WriteLine(m.ToString());
            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.F00));
            Assert.IsFalse(m.DataUnit.Equals("Kuno"));

            //Zeiten

            Regex r = new Regex(@"\d\d:\d\d:\d\d");

            // The time pattern is unanchored, so a reply such as "x12:34:56" would also pass.
            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.T00, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.T00));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.T10, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.T10));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            //Programme

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.P00, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.P00));
            // P00 must report exactly "0" or "1".
            Assert.IsTrue(m.DataUnit.Equals("1") || m.DataUnit.Equals("0"));

            // Matches if at least one digit appears anywhere in the reply.
            r = new Regex(@"\d+");

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.P01, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.P01));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            r = new Regex(@"\d");

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.P10, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.P10));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            r = new Regex(@"\d");

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.P11, ""), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.P11));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            // Writing "1" to P11 is expected to be echoed unchanged, just as the key codes below
            // are.
            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.P11, "1"), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.P11));
            Assert.IsTrue(m.DataUnit.Equals("1"));


            //Tasten
            //Bedieneinheit wird nicht verwendet daher sind die Codes noch nicht bekannt

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "+P"), Priority.normal); 

            // Each U10 request sends a key code and the reply must repeat that exact code.
            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("+P"));

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "+R"), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("+R"));

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "-P"), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("-P"));

            m = (RalmeTro_Message)v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "-R"), Priority.normal);

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("-R"));

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "SP"), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("SP"));

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U10, "SR"), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U10));
            Assert.IsTrue(m.DataUnit.Equals("SR"));

            //Anzeige 
            //Wird leider nicht gemacht in V1/V2

            r = new Regex(@"[ \w]{4}[0-9A-F]{3}");

            // Expects four spaces or word characters followed by three uppercase hex digits, e.g.
            // "AB 1" then "F0C".
            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U11, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U11));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            //Komplette Anzeige

            r = new Regex(@"([ \w]{4}[0-9A-F]{3}){6}[0-9A-F]{9}");

            // The complete display reply is six 7-character groups (42) plus 9 hex digits, giving
            // 51 characters.
            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.U18, ""), Priority.normal);

            // Because the length is exactly 51 and the pattern below also spans 51 characters, a
            // match must cover the whole DataUnit.
            Assert.IsTrue(m.DataUnit.Length == 51);
            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.U18));
            Assert.IsTrue(r.IsMatch(m.DataUnit));
        }

        [Test]
        public void Test_DoCom_ThreadmillInstructions()
        {
            // Passes if any character of the reply is 0, 1 or 2.
            Regex r = new Regex(@"[0-2]");

            RalmeTro_Message m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S00, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.S00));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            r = new Regex(@"[\d{2}\.\d{2}]");

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S01, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.S01));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            // A dotted decimal value must be echoed unchanged.
            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S02, "12.45"), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.S02));
            Assert.IsTrue(m.DataUnit.Equals("12.45"));

            // A comma decimal is expected not to come back as sent.
            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S02, "12,45"), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.S02));
            Assert.IsFalse(m.DataUnit.Equals("12,45"));

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.S03, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.S03));
            // S03 must report exactly "0" or "1", like E00 below.
            Assert.IsTrue(m.DataUnit.Equals("0") || m.DataUnit.Equals("1"));

            //Lauf-/Steigungswerte

            r = new Regex(@"\d+");

            // Only requires at least one digit somewhere in the reply.
            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.D00, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.D00));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E00, ""), Priority.normal); 

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.E00));
            Assert.IsTrue(m.DataUnit.Equals("0") || m.DataUnit.Equals("1"));

            // Requires digits, a dot and at least one digit after it, e.g. "3.5" or "12.0".
            r = new Regex(@"\d+\.\d");

            m = (RalmeTro_Message) v1v2.SendGaldeviaMessageSync(RalmeTro_Message.CreateMessage(RalmeTro_Message.Header_V1_V2.E01, ""), Priority.normal); 

            // Prints the framed reply before the assertions so it is shown even when they fail.
            Console.WriteLine(m.ToString());

            Assert.IsTrue(m.Header.Equals(RalmeTro_Message.Header_V1_V2.E01));
            Assert.IsTrue(r.IsMatch(m.DataUnit));

        }
    }
}

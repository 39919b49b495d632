/*
 * Each test builds a full IMAP FETCH response around a chosen subject, sender and body, runs it
 * through AOLImapMailMessage.ParseMessage and checks the fields that come out. parseRFC822 is also
 * called directly, to check how it turns zones into UTC and which dates it rejects. xUnit creates
 * a new instance of this class for each test, so the constructor resets the culture before every
 * test, and the one test that switches to Thai runs alone.
 */
using System;
using System.Globalization;
using Xunit;

namespace CYDANEX.Tests
{
    public class AOLImapMailMessageTests
    {
        const string Desk = "((\"Mail Desk\" NIL \"desk\" \"example.org\"))";
        const string MultipartHead = "This is a multi-part message in MIME format.\r\n--------------AB\r\n"
            + "Content-Type: text/plain\r\nContent-Transfer-Encoding: 7bit\r\n\r\nHello\r\n";
        const string Multipart = MultipartHead + "--------------AB--\r\n";

        public AOLImapMailMessageTests()
        {
            // Dates are formatted under the current culture, so every test formats them the same way.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// A FETCH response as a server sends it, with the body as a literal.
        /// </summary>
        static string Response(string subject, string from, string body)
        {
            // The fields follow the IMAP ENVELOPE order: date, subject, from, sender, reply-to,
            // to, cc, bcc, in-reply-to and message-id. The from argument lands in the from slot,
            // and Desk fills sender and reply-to. The literal's size is body.Length in chars,
            // which matches its byte count only because every test body is ASCII.
            return "* 1 FETCH (UID 42 INTERNALDATE \"17-Jul-1996 02:44:25 -0700\" ENVELOPE ("
                + "\"Wed, 17 Jul 1996 02:23:25 -0700\" " + subject + " " + from + " " + Desk + " "
                + Desk + " ((NIL NIL \"imap\" \"example.org\")) NIL NIL NIL "
                + "\"<B27397-0100000@example.org>\") BODY[1]<0> {" + body.Length + "}\r\n" + body + ")";
        }

        static AOLImapMailMessage Parse(string response)
        {
            AOLImapMailMessage message = new AOLImapMailMessage();
            message.ParseMessage(response);
            return message;
        }

        [Fact]
        public void ParseMessage_ReadsEveryField()
        {
            AOLImapMailMessage message = Parse(Response("\"Test subject\"", Desk, "Hello\r\nworld"));

            Assert.Equal("42", message.UID);
            // 09:44:25 UTC is the INTERNALDATE 02:44:25 -0700 plus seven hours, not the envelope's
            // 02:23:25, so the date must come from INTERNALDATE.
            Assert.Equal(new DateTime(1996, 7, 17, 9, 44, 25, DateTimeKind.Utc), message.date.ToUniversalTime());
            Assert.Equal("Test subject", message.subject);
            Assert.Equal("desk@example.org", message.sender);
            // Each CRLF in a plain body becomes "<br/>".
            Assert.Equal("Hello<br/>world", message.body);
            Assert.EndsWith("\nTest subject\ndesk@example.org\n", message.ToString());
        }

        [Fact]
        public void ParseMessage_ReadsLiteralSubjectWholeAndKeepsLaterFieldsInStep()
        {
            // "{4}\r\nSubj" sends the subject as a 4-char literal. The sender and body checks show
            // that parsing picks up after exactly those 4 chars.
            AOLImapMailMessage message = Parse(Response("{4}\r\nSubj", Desk, "Hello\r\nworld"));

            Assert.Equal("Subj", message.subject);
            Assert.Equal("desk@example.org", message.sender);
            Assert.Equal("Hello<br/>world", message.body);
        }

        [Fact]
        public void ParseMessage_GivesEmptySubjectAndSenderForNil()
        {
            // NIL in the subject and from slots gives empty strings, not null or the text "NIL".
            AOLImapMailMessage message = Parse(Response("NIL", "NIL", "Hi"));

            Assert.Equal("", message.subject);
            Assert.Equal("", message.sender);
            Assert.Equal("Hi", message.body);
        }

        [Fact]
        public void ParseMessage_ReadsTheSameFieldsUnderAnotherCulture()
        {
            // th-TH uses the Thai Buddhist calendar by default, so this checks that the date and
            // body parsing don't follow the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            AOLImapMailMessage message = Parse(Response("\"Test subject\"", Desk, Multipart));

            Assert.Equal(new DateTime(1996, 7, 17, 9, 44, 25, DateTimeKind.Utc), message.date.ToUniversalTime());
            Assert.Equal("desk@example.org", message.sender);
            Assert.Equal("<br/>Hello<br/>", message.body);
        }

        /// <summary>
        /// HTML input is expected back unchanged, CRLFs included. A closing boundary with extra
        /// leading dashes gives the same "&lt;br/&gt;Hello&lt;br/&gt;" as the exact one.
        /// </summary>
        [Theory]
        [InlineData("<HTML>\r\n<p>Hi</p>\r\n</HTML>", "<HTML>\r\n<p>Hi</p>\r\n</HTML>")]
        [InlineData(MultipartHead + "------------------AB--\r\n", "<br/>Hello<br/>")]
        [InlineData(Multipart, "<br/>Hello<br/>")]
        public void ParseMessage_AppliesTheBodyRules(string body, string expected)
        {
            Assert.Equal(expected, Parse(Response("\"Test subject\"", Desk, body)).body);
        }

        [Theory]
        [InlineData("Sun, 02 Jan 2000 12:34:56 +0230", "2000-01-02 10:04:56")]
        [InlineData("Sun, 02 Jan 2000 12:34:56 -0500", "2000-01-02 17:34:56")]
        [InlineData("Sun, 02 Jan 2000 12:34:56 N", "2000-01-02 11:34:56")]
        [InlineData("Sun, 02 Jan 2000 07:00:00 EST", "2000-01-02 12:00:00")]
        public void ParseRFC822_TurnsTheZoneIntoUtc(string date, string expected)
        {
            DateTime utc = new AOLImapMailMessage().parseRFC822(date);

            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(expected, utc.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        [Theory]
        [InlineData("Mon, 02 Jan 2000 12:34:56 GMT")]
        [InlineData("Sun, 02 Jan 2000 12:34:56 J")]
        public void ParseRFC822_RejectsAWrongDayNameOrAnUnknownZone(string date)
        {
            Assert.Throws<FormatException>(() => new AOLImapMailMessage().parseRFC822(date));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace CYDANEX
{
    /// <summary>
    /// Parses one IMAP FETCH response whose items come in the order UID, INTERNALDATE, ENVELOPE,
    /// then BODY[1]&lt;0&gt;. The string fields stay null until ParseMessage reaches them.
    /// </summary>
    public class AOLImapMailMessage
    {
        public DateTime m_date;
        string m_subject;
        string m_sender;
        string m_body;
        string m_UID;

        /// <summary>
        /// Reads one IMAP string (NIL, a quoted string or a {n} literal) from the front of msg,
        /// removes it and returns its text.
        /// </summary>
        static string ParseString(ref string msg)
        {
            if (msg.StartsWith("NIL"))
            {
                msg = msg.Substring(3); msg = msg.Trim(); return "";
            }
            string s = "";
            int length = 0;
            msg = msg.TrimStart();
            // Any first character other than a quote or "{" returns "" and leaves msg unchanged
            // apart from its leading whitespace. An empty msg throws here.
            switch (msg[0])
            {
                case '"':
                    length = 1;
                    // A backslash skips the following character, so an escaped quote does not end
                    // the string; the backslashes stay in the returned text. An unterminated
                    // string runs past the end and throws.
                    while (msg[length] != '"')
                    {
                        if (msg[length] == '\\') length++;
                        length++;
                    }
                    s = msg.Substring(1, length - 1);
                    msg = msg.Substring(length + 1);
                    msg = msg.TrimStart();
                    break;
                case '{':
                    msg = msg.Substring(1);
                    string countText = msg.Substring(0, msg.IndexOf('}'));
                    msg = msg.Substring(msg.IndexOf('}') + 1);
                    if (msg.StartsWith("\r\n")) msg = msg.Substring(2);
                    // The n characters begin after the CRLF that follows the "}". If the count is
                    // not a number, the result is "" and msg is left just after that CRLF. The
                    // count is clamped to what remains so that Substring cannot overrun.
                    if (Int32.TryParse(countText, out length))
                    {
                        if (msg.Length < length) length = msg.Length;
                        s = msg.Substring(0, length);
                        msg = msg.Remove(0, length);
                        msg = msg.TrimStart();
                    }
                    break;
            }
            return s;
        }
        string ParseAddressList(ref string msg)
        {
            // i starts at 0 because msg[0] is assumed to be "(". The loop below skips it and any
            // further opening parentheses, which enters both the list and its first address.
            int i = 0;
            if (msg.StartsWith("NIL"))
            {
                msg = msg.Substring(3);
                msg = msg.Trim();
                return "";
            }
            string mailbox = "";
            string host = "";
            while (msg[++i] == '(') ; // ( (n n n n)(n n n n)  )
            msg = msg.Substring(i);
            msg = msg.Trim();
            if (msg.StartsWith("NIL")) msg = msg.Substring(3);
            else ParseString(ref msg);//name
            msg = msg.Trim();
            if (msg.StartsWith("NIL")) msg = msg.Substring(3);
            else ParseString(ref msg);//addr-adl
            msg = msg.Trim();
            if (msg.StartsWith("NIL")) msg = msg.Substring(3);
            else mailbox = ParseString(ref msg);//addr-mailbox
            msg = msg.Trim();
            if (msg.StartsWith("NIL")) msg = msg.Substring(3);
            else host = ParseString(ref msg);//host
            // Drops the closing parentheses of the first address and of the list. Only the first
            // address is read. The result is "mailbox@host", with an empty side when that field is
            // NIL.
            msg = msg.Substring(2);//)(
            msg = msg.Trim();
            return mailbox + "@" + host;
        }
        public void SkipAddressList(ref string msg)
        {
            if (msg.StartsWith("NIL"))
            {
                msg = msg.Substring(3);
                msg = msg.Trim();
                return;
            }
            // Everything up to and including the first "))" is discarded. That is where a list
            // ends when its last address closes together with the list.
            msg = msg.Substring(msg.IndexOf("))", StringComparison.Ordinal) + 2);
            msg = msg.Trim();
        }
        public void ParseMessage(string mes)
        {
            ParseUIDandEnvelope(ref mes);
            ParseBody(ref mes);
        }
        public void ParseUIDandEnvelope(ref string env)
        {
            // Without a "(", IndexOf returns -1, so the whole string is kept.
            env = env.Substring(env.IndexOf('(') + 1);
          
            if (env.StartsWith("UID"))
            {
                env = env.Remove(0, 3);
                env = env.Trim();

                // The UID runs up to the next space; a response with no space after it throws.
                m_UID = env.Substring(0, env.IndexOf(' '));

                env = env.Substring(m_UID.Length);
                env = env.Trim();
                if (env.StartsWith("INTERNALDATE"))
                {
                    env = env.Substring(env.IndexOf(' '));//INTERNALDATE trim
                    try
                    {
                        // A failed parse is swallowed, and m_date keeps its previous value, which
                        // is DateTime.MinValue for a new object. parseRFC822 returns a UTC kind,
                        // so ToLocalTime shifts it.
                        m_date = parseRFC822(ParseString(ref env)).ToLocalTime();
                    }
                    catch
                    {
                    }

                }
                // Drops the next keyword, normally ENVELOPE, up to its space. If INTERNALDATE was
                // absent, this removes the first token after the UID instead.
                env = env.Substring(env.IndexOf(' '));
                env = env.Trim();

                if (env[0] == '(')
                    env = env.Substring(1);
                // Each call consumes exactly one envelope field. The number and order of these
                // calls must match the fields as the server sends them, or every later field
                // shifts.
                ParseString(ref env);//date
                m_subject = ParseString(ref env);
                m_sender = ParseAddressList(ref env);//from
                SkipAddressList(ref env);//sender
                SkipAddressList(ref env);//reply-to
                SkipAddressList(ref env);//to
                SkipAddressList(ref env);//cc
                SkipAddressList(ref env);//bcc
                ParseString(ref env);//in-reply-to
                ParseString(ref env);//message-id
            }
            // Skips past the next ")" so that ParseBody finds the BODY item at the start.
            env = env.Substring(env.IndexOf(')') + 1);
            env = env.Trim();

        }

        public void ParseBody(ref string imapBody)
        {
            // Any other start leaves m_body null.
            if (imapBody.StartsWith("BODY[1]<0>"))
            {
                imapBody = imapBody.Substring("BODY[1]<0>".Length);
                m_body = ParseString(ref imapBody);

                // A rough test for a multipart MIME body: all three markers must appear.
                if (m_body.Contains("Content-Type") && m_body.Contains("Content-Transfer-Encoding") && m_body.Contains("--------------"))
                {
                    int poz = -2;
                    // poz starts at -2 so that the first search begins at index 0. After five
                    // passes, poz is the index of the fifth CRLF, so the first five lines are
                    // dropped and the result begins with that CRLF. It ends at the next boundary
                    // line, found by the same marker as the test above.
                    for (int i = 0; i < 5; i++)
                        poz = m_body.IndexOf("\r\n", poz + 2, StringComparison.Ordinal);

                    m_body = m_body.Substring(poz, m_body.IndexOf("--------------", poz, StringComparison.Ordinal) - poz);
                }
                // Only a body that begins with "<HTML>", in exactly that case, keeps its line
                // breaks. Every other body has each CRLF turned into "<br/>" for display.
                if (!m_body.StartsWith("<HTML>"))
                    m_body = m_body.Replace("\r\n", "<br/>");
            }
        }
        public DateTime parseRFC822(string adate)
        {
            #region

            ///***************************************************************************
            ///** Date Subfunction Parameters                                             *
            ///*************************************************************************** 
            ///* Single Alphabetic Time Zones: 
            ///* 
            ///*   A    -1    Alpha Time Zone 
            ///*   B    -2    Bravo Time Zone 
            ///*   C    -3    Charlie Time Zone 
            ///*   D    -4    Delta Time Zone 
            ///*   E    -5    Echo Time Zone 
            ///*   F    -6    Foxtrot Time Zone 
            ///*   G    -7    Golf Time Zone 
            ///*   H    -8    Hotel Time Zone 
            ///*   I    -9    India Time Zone 
            ///*   K    -10   Kilo Time Zone 
            ///*   L    -11   Lima Time Zone 
            ///*   M    -12   Mike Time Zone 
            ///*   N    +1    November Time Zone 
            ///*   O    +2    Oscar Time Zone 
            ///*   P    +3    Papa Time Zone 
            ///*   Q    +4    Quebec Time Zone 
            ///*   R    +5    Romeo Time Zone 
            ///*   S    +6    Sierra Time Zone 
            ///*   T    +7    Tango Time Zone 
            ///*   U    +8    Uniform Time Zone 
            ///*   V    +9    Victor Time Zone 
            ///*   W    +10   Whiskey Time Zone 
            ///*   X    +11   X-ray Time Zone 
            ///*   Y    +12   Yankee Time Zone 
            ///*   Z    0     Zulu Time Zone 
            ///* 
            ///* Greenwich Mean Time (GMT) 
            ///*   accepts: 
            ///*      "GMT", i.e. "Sun, 02 Jan 2000 12:34:56 GMT" 
            ///*      "Z",   i.e. Sun, 02 Jan 2000 12:34:56 Z" 
            ///*      "UT",  i.e. Sun, 02 Jan 2000 12:34:56 UT" 
            ///*
            ///*************************************************************************


            string[] dateArray;
            string dayOfWeek;
            int offset;
            string datePart, zonePart, hourPart, minutePart;
            string originalDate = adate;

            // This initial value is never returned, because every failure below is rethrown.
            DateTime retVal = DateTime.Now;

            // First, remove any comments and extra spaces 
            adate = Regex.Replace(adate, @"(\([^(].*\))", "");
            // The comment pattern above is greedy. Everything from the first "(" that is not
            // followed by another "(" up to the last ")" is removed, including any text between
            // two separate comments.
            adate = Regex.Replace(adate, @"\s+", " ");
            adate = Regex.Replace(adate, @"^\s+", "");
            adate = Regex.Replace(adate, @"\s+$", "");

            // Next, Split the string on the comma, if present, to get the optional day-of-week 
            dateArray = adate.Split(new Char[] { ',' }, 2);
            // Split was limited to two parts, so only the first comma separates the day name;
            // later commas stay in the date.
            if (dateArray.Length == 2)
            {
                dayOfWeek = dateArray[0];
                adate = dateArray[1];
            }
            else
                dayOfWeek = "";

            // wrap in try-catch to trap convert errors 
            try
            {
                // find the last space in the remaining string 
                // the date-time is everything before the last space 
                // the timezone is everything after the last space 
                offset = adate.LastIndexOf(' ');
                // No space, or only a leading one, means there is no separate zone part.
                if (offset < 1)
                    throw new FormatException("probably not a date");

                // datePart is read under the invariant culture, so the English month names that
                // servers send are accepted whatever the machine's culture.
                datePart = adate.Substring(0, offset);
                zonePart = adate.Substring(offset + 1);

                // this will correctly convert the date, time, and timezone to the DateTime type, 
                // which we then convert to UTC, and return as a DateTime. 

                retVal = Convert.ToDateTime(datePart, CultureInfo.InvariantCulture);

                // if the day of week is present, then double-check that it matches the date 
                if (dayOfWeek != String.Empty)
                {
                    // Day names must be the exact English three-letter abbreviations; "Sunday" or
                    // "sun" is rejected.
                    if (retVal.DayOfWeek == DayOfWeek.Friday && dayOfWeek != "Fri")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Monday && dayOfWeek != "Mon")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Saturday && dayOfWeek != "Sat")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Sunday && dayOfWeek != "Sun")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Thursday && dayOfWeek != "Thu")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Tuesday && dayOfWeek != "Tue")
                        throw new FormatException("invalide week of day");

                    if (retVal.DayOfWeek == DayOfWeek.Wednesday && dayOfWeek != "Wed")
                        throw new FormatException("invalide week of day");
                }

                // the timezone can be in several formats. When it's almost any alpha (except the 
                // single-character millitary ones), then we check it against known timezone 
                // abbreviations, and adjust the time accordingly. Single letter timezones are 
                // assumed to be millitary, and I did them according to the RFC. Numeric timezones 
                // are validated against the regex to comply with the RFC. 

                // Look for TIMEZONE as (+/-)9999 
                if (Regex.IsMatch(zonePart, @"[+\-][0-9][0-9][0-9][0-9]"))
                {
                    // The pattern is not anchored, so a sign and four digits anywhere in the zone
                    // match. The digits are still read from positions 1 to 4, and a first
                    // character other than a sign is rejected below.
                    int multiplier = 0;
                    hourPart = zonePart.Substring(1, 2);
                    minutePart = zonePart.Substring(3, 2);

                    // The sign is inverted because the value is being moved to UTC; for example
                    // "12:34 +0230" becomes 10:04 UTC, and "-0500" adds five hours.
                    if (zonePart.Substring(0, 1) == "+")
                        multiplier = -1;
                    else if (zonePart.Substring(0, 1) == "-")
                        multiplier = 1;
                    else
                        throw new FormatException("incorrect tiem zone");

                    retVal = retVal.AddHours(multiplier * Convert.ToInt32(hourPart));
                    retVal = retVal.AddMinutes(multiplier * Convert.ToInt32(minutePart));
                }
                else //Look for TIMEZONE as single character or text 
                    switch (zonePart)
                    {
                        case "Z":
                        case "UT":
                        case "GMT":
                            //This is the only case when we left time as is
                            //retval we know already
                            break;
                        // Letter zones are moved to UTC in the opposite direction of the offset in
                        // the table above: "A" is one hour behind UTC, so one hour is added. "J"
                        // has no case and falls through to the default throw.
                        case "A":
                            retVal = retVal.AddHours(1);
                            break;
                        case "B":
                            retVal = retVal.AddHours(2);
                            break;
                        case "C":
                            retVal = retVal.AddHours(3);
                            break;
                        case "D":
                            retVal = retVal.AddHours(4);
                            break;
                        case "E":
                            retVal = retVal.AddHours(5);
                            break;
                        case "F":
                            retVal = retVal.AddHours(6);
                            break;
                        case "G":
                            retVal = retVal.AddHours(7);
                            break;
                        case "H":
                            retVal = retVal.AddHours(8);
                            break;
                        case "I":
                            retVal = retVal.AddHours(9);
                            break;
                        case "K":
                            retVal = retVal.AddHours(10);
                            break;
                        case "L":
                            retVal = retVal.AddHours(11);
                            break;
                        case "M":
                            retVal = retVal.AddHours(12);
                            break;
                        case "N":
                            retVal = retVal.AddHours(-1);
                            break;
                        case "O":
                            retVal = retVal.AddHours(-2);
                            break;
                        case "P":
                            retVal = retVal.AddHours(-3);
                            break;
                        case "Q":
                            retVal = retVal.AddHours(-4);
                            break;
                        case "R":
                            retVal = retVal.AddHours(-5);
                            break;
                        case "S":
                            retVal = retVal.AddHours(-6);
                            break;
                        case "T":
                            retVal = retVal.AddHours(-7);
                            break;
                        case "U":
                            retVal = retVal.AddHours(-8);
                            break;
                        case "V":
                            retVal = retVal.AddHours(-9);
                            break;
                        case "W":
                            retVal = retVal.AddHours(-10);
                            break;
                        case "X":
                            retVal = retVal.AddHours(-11);
                            break;
                        case "Y":
                            retVal = retVal.AddHours(-12);
                            break;
                        // Named zones follow the same rule; "EST" is five hours behind UTC, so
                        // 07:00 EST becomes 12:00.
                        case "EST":
                            retVal = retVal.AddHours(5);
                            break;
                        case "EDT":
                            retVal = retVal.AddHours(4);
                            break;
                        case "CST":
                            retVal = retVal.AddHours(6);
                            break;
                        case "CDT":
                            retVal = retVal.AddHours(5);
                            break;
                        case "MST":
                            retVal = retVal.AddHours(7);
                            break;
                        case "MDT":
                            retVal = retVal.AddHours(6);
                            break;
                        case "PST":
                            retVal = retVal.AddHours(8);
                            break;
                        case "PDT":
                            retVal = retVal.AddHours(7);
                            break;
                        default:
                            throw new FormatException("invalide time zone");
                    }
            } // end try 


            //catch all kinds of shit that might go wrong inside and report it far higher 
            catch (Exception ex)
            {
                // Every failure is rethrown as a FormatException that carries the original input.
                throw new FormatException("Invalide date:" + ex.Message + ":" + originalDate);
            }

            //at last register date as UTC
            retVal = DateTime.SpecifyKind(retVal, DateTimeKind.Utc);

            // and return it to the caller 
            return retVal;
            #endregion

        }
        public override string ToString()
        {
            // The date is formatted with the current culture.
            return (m_date + "\n" + m_subject + "\n" + m_sender + "\n");
        }

        public DateTime date
        {
            get { return m_date; }
        }

        public string subject
        {
            get { return m_subject; }
        }

        public string sender
        {
            get { return m_sender; }
        }


        public string body
        {
            get { return m_body; }
        }

        public string UID
        {
            get { return m_UID; }
        }
    }
}

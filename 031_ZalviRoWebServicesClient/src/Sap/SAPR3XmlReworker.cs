/*
 * Streams SOAP response text character by character through a mode-driven state machine, copying
 * what it reads to the output while rewriting the response element. Go loops until end of input
 * and dispatches on currentMode. Each handler reads through getChar and writes through writeChar
 * or writeString. The search steps advance the mode only on success, so a failed search is retried
 * on the following characters. The modes normally run in this order: find the body tag, find the
 * next '<', pass whitespace, read and prefix the element name, rewrite the first xmlns, then
 * rewrite the matching end tag. Mode None then copies the rest unchanged; subclasses supply input
 * and output.
 */
using System.Linq;
using System.Text;

namespace ZalviRo.Web.Services.Client.Sap
{
	/// <summary>
	/// Reworks the XML of an R3 function module response: the response element
	/// directly inside "&lt;SOAP-ENV:Body&gt;" gets the "rfc:" prefix, its first
	/// "xmlns" becomes "xmlns:rfc", and its end tag gets the "rfc:" prefix, too.
	/// Responses already prefixed with "rfc:" and SOAP faults are passed through unchanged.
	/// </summary>
	abstract class SAPR3XmlReworker
	{
		/// <summary>
		/// Carries the first non-whitespace character after the response '&lt;' from
		/// skipSpacesAndOthersAfterResponseLowerSign to readResponseElementName, which unboxes it
		/// as a char; it has not been written yet.
		/// </summary>
		private object someObjectAfterSomeMode;

		/// <summary>
		/// Name of the response element as read, including its first character; both end tag
		/// strings are built from it.
		/// </summary>
		private string responseElementName;

		/// <summary>
		/// Set by findXmlns to "&lt;/" + responseElementName + "&gt;" before mode FindResponseEnd
		/// reads it.
		/// </summary>
		private string responseEndToFindString;
		/// <summary>
		/// The TextReader-based getChar casts Read's -1 at end of input to char, which gives
		/// 0xFFFF, so this value marks end of input.
		/// </summary>
		private const char CharEOF = (char)0xffff;
		private bool isEOF(char c) => CharEOF == c;
		/// <summary>
		/// Sets done at end of input, which ends the Go loop and the findString4 loop; every read
		/// in this class goes through it.
		/// </summary>
		private char getCheckChar()
		{
			char c = getChar();
			if (isEOF(c))
			{
				done = true;
			}
			return c;
		}

		/// <summary>
		/// With writeMatchingChars true, each character read, matched or not, is written at once,
		/// so the text passes through unchanged whatever the result.
		/// </summary>
		private bool findString(string s) => findString(s, true);
		private bool findString(string s, bool writeMatchingChars) => findString(s.ToCharArray(), writeMatchingChars);
		/// <summary>
		/// Reads at most s.Length characters and compares them in order with s, returning true only
		/// if all match. The first mismatch returns false just after that character is consumed,
		/// and the next call starts the comparison again at the following character. Example:
		/// searching "xmlns" in "xmx" reads x and m, then fails on the second x. With
		/// writeMatchingChars false, consumed characters are buffered and written back on mismatch
		/// or at end of input.
		/// </summary>
		private bool findString(char[] s, bool writeMatchingChars)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = getCheckChar();
				if (isEOF(c))
				{
					if (!writeMatchingChars)
					{
						writeString(sb.ToString());
					}
					return false;
				}
				else
				{
					if (!writeMatchingChars)
					{
						sb.Append(c);
					}
					else
					{
						writeChar(c);
					}
				}
				if (c != s[i])
				{
					if (!writeMatchingChars)
					{
						writeString(sb.ToString());
					}
					return false;
				}
			}
			return true;
		}
		private bool findString2(char[] s, bool writeMatchingChars)
		{
			///gibt true zurück wenn:
			///	string s komplette gematcht wurde

			int iLen = s.Length;

			string sInput = "";
			int iNumMatchingCharsHave = 0;
			while (!done)
			{
				char c = getCheckChar();
				if (isEOF(c))
				{
					if (!writeMatchingChars)
					{
						writeString(sInput);
					}
					return false;
				}
				else
				{
					if (c != s[iNumMatchingCharsHave])
					{
						if (!writeMatchingChars)
						{
							writeString(sInput);
							sInput = "";
						}
						writeChar(c);
						iNumMatchingCharsHave = 0;
					}
					else
					{
						if (!writeMatchingChars)
						{
							sInput += c.ToString();
						}
						else
						{
							writeChar(c);
						}

						if (iNumMatchingCharsHave == (iLen - 1))
						{
							return true;
						}
						else
						{
							iNumMatchingCharsHave++;
						}
					}
				}
			}
			return false;
		}
		private bool findString3(string sStr, bool writeMatchingChars)
		{
			///gibt true zurück wenn:
			///	string s komplette gematcht wurde

			char[] s = sStr.ToCharArray();
			int iLen = s.Length;


			int iNumMatchingCharsHave = 0;
			while (!done)
			{
				char c = getCheckChar();
				if (isEOF(c))
				{
					if (!writeMatchingChars && iNumMatchingCharsHave > 0)
					{
						writeString(sStr.Substring(0, iNumMatchingCharsHave));
					}
					return false;
				}
				else
				{
					if (c != s[iNumMatchingCharsHave])
					{
						if (!writeMatchingChars && iNumMatchingCharsHave > 0)
						{
							writeString(sStr.Substring(0, iNumMatchingCharsHave));
						}
						writeChar(c);
						iNumMatchingCharsHave = 0;
					}
					else
					{
						if (writeMatchingChars)
						{
							writeChar(c);
						}

						if (iNumMatchingCharsHave == (iLen - 1))
						{
							return true;
						}
						else
						{
							iNumMatchingCharsHave++;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Scans forward until sStr has matched in full, returning true on its last character, or
		/// false at end of input. With writeMatchingChars false, a partial match is held back and
		/// written only once it fails, so on success nothing of sStr has been written and the
		/// caller can write a replacement. Example with "&lt;/A&gt;": input "x&lt;/A&gt;" writes
		/// 'x', holds "&lt;/A" and returns true on '&gt;'.
		/// </summary>
		private bool findString4(string sStr, bool writeMatchingChars)
		{
			///gibt true zurück wenn:
			///	string s komplette gematcht wurde

			char[] s = sStr.ToCharArray();
			int iLen = s.Length;
			// Entry i is the first i characters of sStr, which is what has been held back after i
			// matches; iLen entries suffice because a full match returns without flushing.
			string[] sMatchingCharsHave = new string[iLen];

			for (int i = 0; i < iLen; i++)
			{
				sMatchingCharsHave[i] = sStr.Substring(0, i);
			}

			int iNumMatchingCharsHave = 0;
			while (!done)
			{
				char c = getCheckChar();
				if (isEOF(c))
				{
					if (!writeMatchingChars && iNumMatchingCharsHave > 0)
					{
						writeString(sMatchingCharsHave[iNumMatchingCharsHave]);
					}
					return false;
				}
				else
				{
					// On mismatch the held prefix is flushed before the mismatched character,
					// which keeps the original order, and matching restarts at the first character
					// of sStr.
					if (c != s[iNumMatchingCharsHave])
					{
						if (!writeMatchingChars && iNumMatchingCharsHave > 0)
						{
							writeString(sMatchingCharsHave[iNumMatchingCharsHave]);
						}
						writeChar(c);
						iNumMatchingCharsHave = 0;
					}
					else
					{
						if (writeMatchingChars)
						{
							writeChar(c);
						}

						if (iNumMatchingCharsHave == (iLen - 1))
						{
							return true;
						}
						else
						{
							iNumMatchingCharsHave++;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Writes characters found in chars as they pass and returns the first other character
		/// without writing it, or CharEOF; the caller must use or write that character.
		/// </summary>
		private char skipChars(string chars)
		{
			while (true)
			{
				char character = getCheckChar();
				if (isEOF(character))
				{
					return CharEOF;
				}
				else if (true == chars.Contains(character))
				{
					writeChar(character);
				}
				else
				{
					return character;
				}
			}
		}

		/// <summary>
		/// Collects characters up to one from chars or end of input and returns them unwritten; the
		/// stopping character is consumed and handed back through stoppingChar, so the caller
		/// decides whether to write it.
		/// </summary>
		private string readStringUntil(string chars, out char stoppingChar)
		{
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				char character = getCheckChar();
				if (isEOF(character) || chars.Contains(character))
				{
					stoppingChar = character;
					return sb.ToString();
				}

				sb.Append(character);
			}
		}

		/// <summary>
		/// Steps of the Go state machine in their usual order; None copies the remaining input
		/// unchanged.
		/// </summary>
		private enum ModeEnum
		{
			None = 0,
			FindSoapEnvBody = 1,
			FindResponse = 2,
			SkipSpacesAndOthersAfterResponseLowerSign = 3,
			ReadResponseElementName = 4,
			FindXmlns = 5,
			FindResponseEnd = 6
		};

		private ModeEnum currentMode = ModeEnum.FindSoapEnvBody;

		/// <summary>
		/// Stays in this mode until the exact, case-sensitive text of SoapEnvBody has been read;
		/// everything up to and including the tag is written unchanged.
		/// </summary>
		private void findSoapEnvBody()
		{
			///Suche: <soap:Body xmlns="">
			///				Bsp: <SOAP-ENV:Body>
			///		spezialzeichen alles escapen.
			bool found = findString(SoapEnvBody);
			if (!found)
			{
				return;
			}

			currentMode = ModeEnum.FindResponse;
		}
		/// <summary>
		/// Advances once the next '&lt;' after the body tag has been read and written; any text
		/// before it is copied.
		/// </summary>
		private void findResponse()
		{
			///Suche nach erstem der Zeichen: '<'
			bool found = findString("<");
			if (!found)
			{
				return;
			}

			currentMode = ModeEnum.SkipSpacesAndOthersAfterResponseLowerSign;
		}
		/// <summary>
		/// Always advances, even at end of input, because done then stops Go; the returned
		/// character is kept for the next mode instead of being written.
		/// </summary>
		private void skipSpacesAndOthersAfterResponseLowerSign()
		{
			char stoppingCharacter = skipChars(CharsToSkip);
			someObjectAfterSomeMode = stoppingCharacter;
			currentMode = ModeEnum.ReadResponseElementName;
		}
		private void readResponseElementName()
		{
			char stoppingCharacter;

			// The name runs from the held character up to the next whitespace, so without
			// attributes it also takes the '>': "<SOAP-ENV:Fault>\n" gives "SOAP-ENV:Fault>",
			// which the SOAP_ENV_Fault comparison matches.
			responseElementName = ((char)someObjectAfterSomeMode).ToString() + readStringUntil(CharsToSkip, out stoppingCharacter);

			// Check for error response
			bool isError = false;
			// Names that already start with "rfc:" and are longer than that prefix, and faults,
			// are written back unchanged and switch to None, so neither xmlns nor the end tag is
			// touched.
			if (responseElementName.Length > 4 && responseElementName.Substring(0, 4) == "rfc:")
			{
				isError = true;
			}
			if (!isError && responseElementName.Length >= SOAP_ENV_FaultLength && responseElementName.Substring(0, SOAP_ENV_FaultLength) == SOAP_ENV_Fault)
			{
				isError = true;
			}

			if (isError)
			{
				currentMode = ModeEnum.None;

				writeString(responseElementName);
				if (!isEOF(stoppingCharacter))
				{
					writeChar(stoppingCharacter);
				}
				return;
			}

			// Otherwise the name gets the prefix, so "FooResponse" becomes "rfc:FooResponse",
			// followed by the whitespace that ended it.
			writeString("rfc:");
			writeString(responseElementName);
			if (!isEOF(stoppingCharacter))
			{
				writeChar(stoppingCharacter);
			}

			currentMode = ModeEnum.FindXmlns;
		}
		/// <summary>
		/// Retried on each Go pass until the next "xmlns" has been written; ":rfc" then follows it
		/// directly, so xmlns="..." becomes xmlns:rfc="...". Only that first occurrence changes,
		/// because the mode then moves on.
		/// </summary>
		private void findXmlns()
		{
			///Suche string: xmlns
			bool found = findString("xmlns");
			if (!found)
			{
				return;
			}
			writeString(":rfc");

			// Built from the unprefixed name, so it matches the end tag as it stands in the input.
			responseEndToFindString = "</" + responseElementName + ">";
			currentMode = ModeEnum.FindResponseEnd;
		}
		/// <summary>
		/// One call consumes input up to the end tag or to end of input. A found end tag is
		/// replaced by its prefixed form, and in either case mode None copies whatever is left.
		/// </summary>
		private void findResponseEnd()
		{
			if (findString4(responseEndToFindString, false))
			{
				writeString("</rfc:" + responseElementName + ">");
			}

			currentMode = ModeEnum.None;
		}
		/// <summary>
		/// Resets done and the mode, so it can run again on new input. Each pass runs one step, and
		/// the default branch copies a single character but never writes CharEOF.
		/// </summary>
		public void Go()
		{
			done = false;
			currentMode = ModeEnum.FindSoapEnvBody;
			while (!done)
			{
				switch (currentMode)
				{
					case ModeEnum.FindResponseEnd: findResponseEnd(); break;
					case ModeEnum.FindSoapEnvBody: findSoapEnvBody(); break;
					case ModeEnum.FindResponse: findResponse(); break;
					case ModeEnum.SkipSpacesAndOthersAfterResponseLowerSign: skipSpacesAndOthersAfterResponseLowerSign(); break;
					case ModeEnum.ReadResponseElementName: readResponseElementName(); break;
					case ModeEnum.FindXmlns: findXmlns(); break;
					default:
						{
							char c = getCheckChar();
							if (!isEOF(c))
							{
								writeChar(c);
							}
							break;
						}
				}
			}
		}

		private static readonly string SoapEnvBody = "<SOAP-ENV:Body>";

		private static readonly string SOAP_ENV_Fault = "SOAP-ENV:Fault>";
		private static readonly int SOAP_ENV_FaultLength = SOAP_ENV_Fault.Length;

		/// <summary>
		/// Whitespace that may follow the response '&lt;' and that ends the element name.
		/// </summary>
		private const string CharsToSkip = " \r\n\t";

		private bool done;
		/// <summary>
		/// Must return CharEOF at end of input, because done and every read loop here depend on it.
		/// </summary>
		protected abstract char getChar();
		protected abstract void writeChar(char c);
		/// <summary>
		/// Writes one char at a time through writeChar; overrides can write the whole string in one
		/// call.
		/// </summary>
		protected virtual void writeString(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				writeChar(s[i]);
			}
		}

		protected SAPR3XmlReworker()
		{ }
	}
}

/*
 * Interprets one line of the BizPath script one character at a time with a table-driven automaton
 * read from a serialized StateTable, turning each (state, character) pair into an ACTION that
 * drives element searches and condition building in BizElement. InitializeAutomaton must succeed
 * before ExecuteInstruction runs, since the loop reads stateTable, initialState and the keyword
 * tables that it fills. All parsing state is held in static fields shared between calls and partly
 * reset at the start of each line, so only one line can be interpreted at a time. Any call to
 * ErrorLog sets toAbort, which the main loop checks after each action to stop the line. Two
 * 128-entry tables convert between escape letters and the characters they stand for in quoted
 * strings.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Media;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Automation;
using SysaZo;
using System.Text;

namespace BizRunner
{
	public class LineInterpret
	{
		public static StateTable stateTable = null;
		private static int initialState;
		public static Hashtable keywordHT;
		public static Hashtable FWKeywordHT;
		/// <summary>
		/// Deserializes the StateTable with BinaryFormatter and caches its initial state and both
		/// keyword tables. On any exception it passes the message to w.W and returns false. In that
		/// case the cached fields are not updated, so stateTable stays null if no earlier call
		/// succeeded.
		/// </summary>
		public static bool InitializeAutomaton(string filename)
		{
			try
			{
				using (Stream stateStream = new FileStream(filename, FileMode.Open))
				{
					BinaryFormatter bf = new BinaryFormatter();
					stateTable = (StateTable)bf.Deserialize(stateStream);
				}
				initialState = stateTable.getInitialState();
				keywordHT = stateTable.keywordHashTable;
				FWKeywordHT = stateTable.FWKeywordHT;
			}
			catch (Exception ex)
			{
				w.W("Error in deserializing from the file: " + filename + "\nError Detail: " + ex);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Every call aborts the current line. A null message is how Ignore, IfExistClose and
		/// SetEventHandler stop parsing without setting inError, so ExecuteInstruction shows no
		/// error status for them.
		/// </summary>
		public static void ErrorLog(string theError)
		{
			toAbort = true;
			if (theError == null) return;
			inError = true;
			w.W(theError);
		}

		private static bool inError = false;
		private static bool toAbort = false;
		private static string theLine;
		private static int theLength;
		private static int cursor;
		private static int currentState;
		private static bool isElementSpace = false;
		/// <summary>
		/// Index in theLine where the pending keyword starts. The actions that test it treat 0 as
		/// "no pending keyword" and reset it to 0 after taking the substring.
		/// </summary>
		private static int keywordBegin = 0;
		private static Keyword theKeyWord;
		private static string theKey;
		private static int currentDefIndex = 0;
		/// <summary>
		/// Slots 1 to 3 hold the values that FindOneLevel receives, and currentDefIndex selects
		/// which slot the next string fills. Slot 0 is only cleared, by SetCSRoot.
		/// </summary>
		private static string[] currentDef = new string[4];
		private static int theIntValue = 0;
		private static float theFloatValue = 0.0f;
		private static bool hasMinus = false;
		private static bool isFloat = false;
		/// <summary>
		/// Divisor for the next fractional digit: 10 for the first digit after the point, then 100,
		/// 1000 and so on.
		/// </summary>
		private static int theDecimal = 0;
		private static bool isAsDefault = false;
		private static int stepBegin;
		private static int stepEnd;
		private static int moduleOrStep;
		private static string moduleName;
		private static object sectionBegin;
		private static object sectionEnd;
		private static bool sectionMark = false;

		private static FWKeyword currentFWKeyword = null;
		private static StringBuilder keysToSend = new StringBuilder(128);
		public enum VARSOURCE : int
		{
			S, SS, SDigital, SWord
		}
		private static VARSOURCE varSource = LineInterpret.VARSOURCE.S;
		private static bool isAttribute = false;
		private static StringBuilder theStringValue = new StringBuilder();
		/// <summary>
		/// Both tables are built during type initialization and cover only codes 0 to 127. Callers
		/// check for that range before indexing.
		/// </summary>
		private static char[] toWithSlash = PrepareToWithSlash();
		private static char[] toNoSlash = PrepareToNoSlash();

		/// <summary>
		/// The line must be non-empty, because index 0 is read first, and the loop runs only up to
		/// the first '\0' character. So the string has to carry that terminator for the loop to
		/// stop before reading past the end. For each character the table supplies an action, the
		/// action runs, abort is checked, and then the next state is chosen.
		/// </summary>
		public static void ExecuteInstruction(string line)
		{
			theLine = line;
			theLength = line.Length;
			cursor = 0;
			currentState = initialState;
			char currentChar = theLine[0];
			inError = false;
			toAbort = false;
			isElementSpace = false;
			try
			{
				while (currentChar != '\0')
				{
					ACTION action = (ACTION)stateTable.getAction(currentState, currentChar);
					TakeAction(action, currentChar);
					if (toAbort)
					{
						if (inError)
						{
							MainWindow.theForm.changeTheStatus("Error in parsing the BizPath.");
						}
						return;
					}
					// The next state comes from the matched FWKeyword rather than from the table,
					// and the keyword's own action runs on the same character. currentFWKeyword
					// cannot be null here, because a failed lookup called ErrorLog and returned
					// above.
					if (action == ACTION.CheckKeyword)
					{
						TakeAction(currentFWKeyword.action, currentChar);
						currentState = currentFWKeyword.nextState;
					}
					else
					{
						currentState = stateTable.getNextState(currentState, currentChar);
					}
					cursor++;
					currentChar = theLine[cursor];
				}
				// The table's action for character 0 lets the final state finish a pending token,
				// such as a number or keyword, at the end of the line.
				TakeAction((ACTION)stateTable.getAction(currentState, 0), '\0');
				if (inError) MainWindow.theForm.changeTheStatus("Error in parsing the BizPath.");
			}
			catch (ThreadAbortException)
			{
				w.W("When execute the line:" + theLine + "\n The program is aborted. ");
			}
			catch (ElementNotFound)
			{
				BizElement.currentElement = null;
				BizElement.currentElementGroup.Clear();
				BizVar.SetSS(false);
				w.W("Error: Element not found. ");
				w.W(BizElement.ShowSearchElement());
			}
			catch (Exception e)
			{
				w.W("When execute the line:" + theLine + "\n Error: " + e);
			}
		}
		/// <summary>
		/// Each case updates the shared parsing fields or calls BizElement. Many actions are
		/// accepted by the table but do nothing here.
		/// </summary>
		private static void TakeAction(ACTION theAction, char theChar)
		{
			string paramString;
			switch (theAction)
			{
				case ACTION.CheckKeyword:
					// The keyword runs from keywordBegin up to, but not including, the current
					// character. For example, keywordBegin 2 and cursor 7 give the five characters
					// at 2 to 6.
					if (!LookUpFWKeyword(theLine.Substring(keywordBegin, cursor - keywordBegin)))
						ErrorLog("the Keyword is incorrect: " + theLine);
					break;

				case ACTION.ErrorLog:
					ErrorLog("Error in parsing the BizPath, the Illeagal charactor: " + theChar);
					break;

				case ACTION.DoNothing:
					break;

				case ACTION.Ignore:
					ErrorLog(null);
					break;

				case ACTION.InitIntValue:
					theIntValue = 0;
					break;
				case ACTION.EnterElementSpace:
					isElementSpace = true;
					BizElement.EnterElementSpace();
					break;
				case ACTION.IfExistClose:
					// The rest of the line after the current character goes to BizElement, and
					// ErrorLog(null) then stops this interpreter from reading the same text.
					BizElement.IfExistClose(theLine, cursor + 1, theLength);
					ErrorLog(null);
					break;

				case ACTION.SetGroup:
					BizElement.GroupFlag = true;
					break;

				case ACTION.SetCSRoot:
					BizElement.currentSearch = AutomationElement.RootElement;
					currentDef[0] = currentDef[1] = currentDef[2] = currentDef[3] = null;
					break;

				case ACTION.SetCSParent:
					BizElement.SetCSParent();
					break;

				case ACTION.SetCSChild:
					BizElement.currentSearch = BizElement.currentElement;
					break;

				case ACTION.SetElementAsVar:
					break;

				case ACTION.WebElement:
					break;
				case ACTION.GetFocus:
					BizElement.GetFocus();
					break;
				case ACTION.GetChildren:
					if (!(BizElement.GroupFlag)) ErrorLog("Try to get all children but not in group mode. should use :*.  or :*+ ");
					else BizElement.GetChildren();
					break;
				case ACTION.GetAllChildren:
					if (!(BizElement.GroupFlag)) ErrorLog("Try to get all children but not in group mode. should use :*.  or :*+ ");
					else BizElement.GetAllChildren();
					// Subtracts the 10 that SetDescendant adds, while SetLayerDifference adds 1 at
					// a time.
					BizElement.layDifference -= 10;
					break;

				case ACTION.SetCEUp:
					BizElement.SetCEUp();
					break;
				case ACTION.SetAsTopWindow:
					// Applies only while the search starts at the desktop root: a single top
					// window or, in group mode, its children.
					if (BizElement.currentSearch == AutomationElement.RootElement)
					{
						//currentTopWindow is set when switch application
						if (!BizElement.GroupFlag)
							BizElement.currentElement = BizElement.currentTopWindow;
						else
							BizElement.GetChildren();
					}
					break;
				case ACTION.SetDescendant:
					BizElement.layDifference += 10;
					break;

				case ACTION.SetLayerDifference:
					BizElement.layDifference++;
					break;


				case ACTION.KeyWordBegin:
					keywordBegin = cursor;
					break;
				case ACTION.KeyWordEnd:
					theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
					keywordBegin = 0;
					break;
				case ACTION.NoAttribute:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
					}
					LookUpKeyWord();
					if (theKeyWord != null)
					{
						BizElement.SetControlType(theKeyWord.Id);
						BizElement.SearchElement(Condition.TrueCondition);
					}
					break;
				case ACTION.NoAttributeDigital:
					// Numeric control types below 50000 are shifted up by 50000, so 4 and 50004
					// select the same type.
					if (theIntValue < 50000) theIntValue += 50000;
					BizElement.SetControlType(theIntValue);
					BizElement.SearchElement(Condition.TrueCondition);
					break;
				case ACTION.BeginAttribute:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
					}
					LookUpKeyWord();
					if (theKeyWord != null)
					{
						BizElement.SetControlType(theKeyWord.Id);
						BizElement.EnterRoundBracket();
					}
					break;
				case ACTION.BeginAttributeDigital:
					if (theIntValue < 50000) theIntValue += 50000;
					BizElement.SetControlType(theIntValue);
					BizElement.EnterRoundBracket();
					break;
				case ACTION.EndAttribute:
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.FindNoOperator:
					BizElement.PutNotCondition();
					break;
				case ACTION.BeginParenthesis:
					BizElement.EnterRoundBracket();
					break;
				case ACTION.EndParenthesis:
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.RegisterAttribute:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
						LookUpKeyWord();
						BizElement.RegisterAttribute(theKeyWord);
					}
					break;
				case ACTION.RegisterAttributeD:
					if (!BizElement.RegisterAttribute(theIntValue))
						ErrorLog("The property ID is illegal: " + theIntValue);
					break;
				case ACTION.WordOperatorEnd:
					theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
					keywordBegin = 0;
					LookUpKeyWord();
					if (theKeyWord != null)
					{
						BizElement.theOperator = (OPERATOR)theKeyWord.Id;
					}
					break;
				case ACTION.OperatorEqual:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
						LookUpKeyWord();
						BizElement.RegisterAttribute(theKeyWord);
					}
					// A NotEqual operator set earlier is kept, so this action only sets Equal when
					// NotEqual is not already in place.
					if (BizElement.theOperator != OPERATOR.NotEqual)
						BizElement.theOperator = OPERATOR.Equal;
					break;
				case ACTION.OperatorNotEqual:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
						LookUpKeyWord();
						BizElement.RegisterAttribute(theKeyWord);
					}
					BizElement.theOperator = OPERATOR.NotEqual;
					break;
				case ACTION.QuoteBegin:
					theStringValue.Clear();
					break;
				case ACTION.QuoteInside:
					theStringValue.Append(theChar);
					break;
				case ACTION.QuoteBackSlash:
					// The character after a backslash is translated through toNoSlash. For
					// example, 'n' becomes a newline, and a letter with no mapping stays itself.
					theStringValue.Append(ToCharNoSlash(theChar));
					break;
				case ACTION.QuoteEndElement:
					BizElement.BuildAndRack(VALUETYPE.STRINGB, theStringValue);
					break;
				case ACTION.QuoteEndExpr:
					break;
				case ACTION.BoolEnd:
					ProcessBoolValue();
					break;
				case ACTION.BoolLeave:
					ProcessBoolValue();
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.BoolToParenthesis:
					ProcessBoolValue();
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.DigitalBegin:
					// A leading '-' starts the value at 0 with the sign held aside, while a digit
					// starts it at that digit. The sign is applied only in ProcessIntFloatValue or
					// GetIntorFloat.
					if (theChar == '-')
					{
						hasMinus = true;
						theIntValue = 0;
					}
					else
					{
						hasMinus = false;
						theIntValue = theChar - '0';
					}
					isFloat = false;
					theDecimal = 10;
					break;
				case ACTION.DigitalInside:
					// Example "3.25": DigitalBegin gives 3, ToFloat gives 3.0 with divisor 10, '2'
					// adds 0.2 and makes the divisor 100, and '5' adds 0.05, giving 3.25.
					if (isFloat)
					{
						theFloatValue += (float)(theChar - '0') / theDecimal;
						theDecimal *= 10;
					}
					else
						theIntValue = theIntValue * 10 + theChar - '0';
					break;
				case ACTION.ToFloat:
					isFloat = true;
					theFloatValue = theIntValue;
					theDecimal = 10;
					break;
				case ACTION.DigitalEnd:
					ProcessIntFloatValue();
					break;
				case ACTION.DigitalLeave:
					ProcessIntFloatValue();
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.DigitalToParenthesis:
					ProcessIntFloatValue();
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.SearchElement:
					BizElement.DoSearchElement();
					break;
				case ACTION.ConditionOperatorEnd:
					theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
					LookUpKeyWord();
					if (theKeyWord != null)
					{
						BizElement.PutOperator((OPERATOR)theKeyWord.Id);
					}
					break;
				case ACTION.SValueEnter:
					SValueEnter();
					break;
				case ACTION.BoolToOperator:
					ProcessBoolValue();
					if (theChar == '&') BizElement.PutOperator(OPERATOR.And);
					else if (theChar == '|') BizElement.PutOperator(OPERATOR.Or);
					break;
				case ACTION.DigitalToOperator:
					ProcessIntFloatValue();
					if (theChar == '&') BizElement.PutOperator(OPERATOR.And);
					else if (theChar == '|') BizElement.PutOperator(OPERATOR.Or);
					break;
				case ACTION.ToOperator:
					if (theChar == '&') BizElement.PutOperator(OPERATOR.And);
					else if (theChar == '|') BizElement.PutOperator(OPERATOR.Or);
					break;
				case ACTION.SetSSValue:
					break;
				case ACTION.SetSDValue:
					break;
				case ACTION.SValueToAttr:
					break;
				case ACTION.SValue:
					break;
				case ACTION.SValueToParenthesis:
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.SValueToEnd:
					BizElement.LeaveRoundBracket();
					break;
				case ACTION.SValueToOperator:
					if (theChar == '&') BizElement.PutOperator(OPERATOR.And);
					else
						if (theChar == '|') BizElement.PutOperator(OPERATOR.Or);
					break;
				case ACTION.SValueToKey:
					keywordBegin = cursor;
					break;

				case ACTION.SetEventHandler:
					ErrorLog(null);
					break;

				case ACTION.CheckEventCondition:
					break;
				case ACTION.WaitEvent:
					break;

				case ACTION.WaitEventSeconds:
					break;
				case ACTION.InitElementByOrder:
					// SetElementByOrder receives 1 unless a digit action replaces the value first.
					theIntValue = 1;
					break;
				case ACTION.SetElementByOrder:
					paramString = BizElement.SetElementByOrder(theIntValue);
					// SetElementByOrder and FindOneLevel return null on success and an error
					// message otherwise.
					if (paramString != null) ErrorLog(paramString);

					break;
				case ACTION.UseCurrentTop:
					BizElement.currentSearch = BizElement.currentTopWindow;
					break;
				case ACTION.GetCurrentTop:
					BizElement.currentElement = BizElement.currentTopWindow;
					break;

				case ACTION.EnterNameDef:
					currentDefIndex = 1;
					break;

				case ACTION.EnterIdDef:
					currentDefIndex = 2;
					break;

				case ACTION.EnterClassDef:
					currentDefIndex = 3;
					break;

				case ACTION.NoControlNameDef:
				case ACTION.NoControlIdDef:
				case ACTION.NoControlClassDef:
					currentDef[1] = currentDef[2] = currentDef[3] = null;
					// Maps Name, Id and Class to slots 1, 2 and 3. This relies on the three enum
					// members being consecutive and in that order, and the same holds for the
					// KeyControl group below.
					currentDefIndex = theAction - ACTION.NoControlNameDef + 1;
					break;
				case ACTION.KeyControlNameDef:
				case ACTION.KeyControlIdDef:
				case ACTION.KeyControlClassDef:
					if (keywordBegin != 0)
					{
						theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
						keywordBegin = 0;
					}
					LookUpKeyWord();
					if (theKeyWord != null)
					{
						BizElement.SetControlType(theKeyWord.Id);
						currentDef[1] = currentDef[2] = currentDef[3] = null;
						currentDefIndex = theAction - ACTION.KeyControlNameDef + 1;
					}
					break;

				case ACTION.UseStrBegin:
					theStringValue.Clear();
					// The current character is already the first character of an unquoted string,
					// so it is kept instead of being skipped.
					theStringValue.Append(theChar);
					break;
				case ACTION.UseStrEnd:
					currentDef[currentDefIndex] = theStringValue.ToString();
					paramString = BizElement.FindOneLevel(currentDef);
					if (paramString != null) ErrorLog(paramString);
					break;
				case ACTION.UseStrToName:
					// Stores the finished string, then points currentDefIndex at the slot named by
					// the next part of the definition.
					currentDef[currentDefIndex] = theStringValue.ToString();
					currentDefIndex = 1;
					break;
				case ACTION.UseStrToId:
					currentDef[currentDefIndex] = theStringValue.ToString();
					currentDefIndex = 2;
					break;

				case ACTION.UseStrToClass:
					currentDef[currentDefIndex] = theStringValue.ToString();
					currentDefIndex = 3;
					break;

				case ACTION.UseQuote:
					currentDef[currentDefIndex] = theStringValue.ToString();
					break;

				case ACTION.DefEnd:
					paramString = BizElement.FindOneLevel(currentDef);
					if (paramString != null) ErrorLog(paramString);
					break;

				case ACTION.DefDVar:
					break;

				case ACTION.UseVar:
					break;

				case ACTION.UseVarEnd:
					break;

				case ACTION.UseVarToName:
					break;

				case ACTION.UseVarToId:
					break;

				case ACTION.UseVarToClass:
					break;

				case ACTION.SetCheckIfExist:
					break;

				case ACTION.SetIfExistClose:
					break;
				case ACTION.SetElementAsDVar:
					break;

				case ACTION.GetPoint:
					break;

				case ACTION.UseQuoteEnd:
					// We don't need to do anything.
					break;
			}
		}

		/// <summary>
		/// Lookup is case-insensitive because the key is lowered first. When the key is missing,
		/// theKeyWord becomes null and the line aborts, and callers test theKeyWord rather than the
		/// return value.
		/// </summary>
		private static bool LookUpKeyWord()
		{
			theKeyWord = (Keyword)keywordHT[theKey.ToLower()];
			if (theKeyWord != null)
			{
				return true;
			}
			else
			{
				ErrorLog("Could not find the keyword: " + theKey);
				return false;
			}
		}
		/// <summary>
		/// Applies the held sign once, for example "-12" becomes -12. The value is only handed to
		/// BizElement while the line is inside element space.
		/// </summary>
		private static void ProcessIntFloatValue()
		{
			if (isFloat)
			{
				if (hasMinus) theFloatValue *= -1;
				if (isElementSpace) BizElement.BuildAndRack(VALUETYPE.FLOAT, theFloatValue);
			}
			else
			{
				if (hasMinus) theIntValue *= -1;
				if (isElementSpace) BizElement.BuildAndRack(VALUETYPE.INT, theIntValue);
			}
		}
		/// <summary>
		/// Applies the sign and returns true when the value is an int, or false when it is a float.
		/// </summary>
		private static bool GetIntorFloat()
		{
			if (isFloat)
			{
				if (hasMinus) theFloatValue *= -1;
				return false;
			}
			else
			{
				if (hasMinus) theIntValue *= -1;
				return true;
			}
		}
		/// <summary>
		/// A keyword whose Id is 0 becomes false, and any other Id becomes true.
		/// </summary>
		private static void ProcessBoolValue()
		{
			if (keywordBegin != 0)
			{
				theKey = theLine.Substring(keywordBegin, cursor - keywordBegin);
				keywordBegin = 0;
			}
			LookUpKeyWord();
			if (theKeyWord != null)
			{
				if (theKeyWord.Id == 0) BizElement.BuildAndRack(VALUETYPE.BOOL, false);
				else BizElement.BuildAndRack(VALUETYPE.BOOL, true);
			}
		}

		private static char SlashConvert(char theChar)
		{
			return theChar;
		}

		private static bool LookUpFWKeyword(string key)
		{
			w.W("One keyword found: " + key);
			// Reads stateTable.FWKeywordHT directly, which is the same table cached in
			// FWKeywordHT, with the key lowered.
			currentFWKeyword = (FWKeyword)stateTable.FWKeywordHT[key.ToLower()];
			if (currentFWKeyword == null) return false;
			else
				return true;
		}

		private static void SValueEnter()
		{
			varSource = LineInterpret.VARSOURCE.S;
			isAttribute = false;
			keywordBegin = 0;
		}
		/// <summary>
		/// Maps a control or quote character to the letter that follows a backslash in its escape,
		/// for example tab (0x09) to 't'. Entries left at 0 mean the character has no escape.
		/// </summary>
		private static char[] PrepareToWithSlash()
		{
			char[] tWithSlash = new char[128];
			tWithSlash[0x27] = '\'';
			tWithSlash[0x22] = '\"';
			tWithSlash[0x5c] = '\\';
			tWithSlash[0x0] = '0';
			tWithSlash[0x7] = 'a';
			tWithSlash[0x8] = 'b';
			tWithSlash[0xc] = 'f';
			tWithSlash[0xa] = 'n';
			tWithSlash[0xd] = 'r';
			tWithSlash[0x9] = 't';
			tWithSlash[0xb] = 'v';
			return tWithSlash;
		}
		private static char[] PrepareToNoSlash()
		{
			// Starts as identity so any unlisted letter after a backslash stands for itself, then
			// overrides the escape letters, for example 'n' to newline and '0' to NUL.
			char[] tNoSlash = new char[128];
			for (int i = 0; i < 0x80; i++)
				tNoSlash[i] = (char)i;
			tNoSlash[0x27] = '\'';
			tNoSlash[0x22] = '\"';
			tNoSlash[0x5c] = '\\';
			tNoSlash[0x30] = '\0';
			tNoSlash[0x61] = (char)0x7;
			tNoSlash[0x62] = (char)0x8;
			tNoSlash[0x66] = (char)0xc;
			tNoSlash[0x6e] = '\n';
			tNoSlash[0x72] = '\r';
			tNoSlash[0x74] = '\t';
			tNoSlash[0x76] = (char)0xb;
			return tNoSlash;
		}
		public static char ToCharNoSlash(char theChar)
		{
			if (theChar < 0x80)
			{
				return (toNoSlash[theChar]);
			}
			else
				return theChar;
		}
		/// <summary>
		/// Returns the escape letter without the backslash, or the character itself when it has no
		/// escape.
		/// </summary>
		public static char ToCharWithSlash(char theChar)
		{
			if (theChar < 0x80)
			{
				char tmpChar = toWithSlash[theChar];
				if (tmpChar == '\0') return theChar;
				else return tmpChar;
			}
			return theChar;
		}
		/// <summary>
		/// Each escapable character becomes a backslash plus its letter, so "a&lt;tab&gt;b" becomes
		/// a, backslash, t, b.
		/// </summary>
		public static string ToStrWithSlash(string str)
		{
			StringBuilder ret = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				char tmpChar;
				if (str[i] < 0x80)
				{
					tmpChar = toWithSlash[str[i]];
					if (tmpChar != '\0')
					{
						ret.Append('\\').Append(tmpChar);
					}
					else ret.Append(str[i]);
				}
				else
					ret.Append(str[i]);
			}
			return ret.ToString();
		}
		/// <summary>
		/// Each backslash pair is replaced by the character it stands for. A trailing lone
		/// backslash ends the loop and is dropped.
		/// </summary>
		public static StringBuilder ToStrWithNoSlash(StringBuilder str)
		{
			StringBuilder ret = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == '\\')
				{
					i++;
					if (i == str.Length) return ret;
					char c = str[i];
					if (c < 0x80)
					{
						ret.Append(toNoSlash[c]);
					}
					else
					{
						ret.Append(c);
					}
				}
				else ret.Append(str[i]);
			}
			return ret;
		}
		/// <summary>
		/// Returns false when a newline, carriage return or tab appears anywhere but the last
		/// position, and true otherwise, including for an empty string.
		/// </summary>
		public static bool CheckIfHasSlash(string str)
		{
			for (int i = 0; i < str.Length - 1; i++)
			{
				switch (str[i])
				{
					case '\n':
					case '\r':
					case '\t':
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Reads up to the first '\0', skips spaces and returns -1 on any other non-digit. For
		/// example, "1 2\0" gives 12.
		/// </summary>
		private static int CheckNumber(string str)
		{
			int ret = 0;
			int i = 0;
			char tmpChar = str[i++];
			while (tmpChar != '\0')
			{
				if (Char.IsDigit(tmpChar))
					ret = ret * 10 + (tmpChar - '0');
				else
					if (tmpChar != ' ') return -1;
				tmpChar = str[i++];
			}
			return ret;
		}
	}
}

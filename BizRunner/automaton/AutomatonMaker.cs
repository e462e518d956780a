using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BizRunner;

namespace AutomatonMaker
{
    /// <summary>
    /// Fills the BizPath state table (shared/bizpath.md) through StateTable's setters
    /// and writes it, serialized, into the file named by the first argument (theautomaton.ser).
    /// </summary>
    class Program
    {
        /// <summary>
        /// Chars that may start a keyword. Only K and AK also accept digits after the first char.
        /// </summary>
        private const string letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_";
        private const string digits = "0123456789";
        private const string quotes = "'\"";
        private static readonly string[] controlTypes = {
            "button", "calendar", "checkbox", "combobox", "edit", "hyperlink", "image", "listitem", "list", "menu",
            "menubar", "menuitem", "progressbar", "radiobutton", "scrollbar", "slider", "spinner", "statusbar", "tab",
            "tabitem", "text", "toolbar", "tooltip", "tree", "treeitem", "custom", "group", "thumb", "datagrid",
            "dataitem", "document", "splitbutton", "window", "pane", "header", "headeritem", "table", "titlebar",
            "separator", "semanticzoom" };
        private static readonly string[] properties = {
            "name", "automationid", "classname", "localizedcontroltype", "isenabled", "haskeyboardfocus",
            "iskeyboardfocusable", "isoffscreen", "processid", "nativewindowhandle" };
        /// <summary>
        /// Parallel to properties: entry i is the Id stored for properties[i] and later passed to
        /// AutomationProperty.LookupById. Both arrays must keep the same length and order.
        /// </summary>
        private static readonly int[] propertyIds = { 30005, 30011, 30012, 30004, 30010, 30008, 30009, 30022, 30002, 30020 };
        private static readonly string[] operators = { "eq", "ne", "and", "or", "true", "false" };
        /// <summary>
        /// Parallel to operators. "true" and "false" store 1 and 0 rather than OPERATOR values.
        /// </summary>
        private static readonly int[] operatorIds = { (int)OPERATOR.Equal, (int)OPERATOR.NotEqual, (int)OPERATOR.And, (int)OPERATOR.Or, 1, 0 };

        private static StateTable theTable = new StateTable();
        private static int stateCount = 0;

        static void Main(string[] args)
        {
            BuildStates();
            for (int i = 0; i < controlTypes.Length; i++)
            {
                // A control type's id is 50000 plus its index, and controlTypeStr uses the same
                // index. New entries may only be appended, since moving one changes every id after
                // it. SetControlType adds 50000 only below 50000, so these ids pass through it
                // unchanged.
                AddKeyword(controlTypes[i], KEYWORDTYPE.ControlType, 50000 + i);
                theTable.controlTypeStr[i] = controlTypes[i];
            }
            for (int i = 0; i < properties.Length; i++)
                AddKeyword(properties[i], KEYWORDTYPE.AttributeProperty, propertyIds[i]);
            for (int i = 0; i < operators.Length; i++)
                AddKeyword(operators[i], KEYWORDTYPE.Operator, operatorIds[i]);
            // args[0] must be given; FileMode.Create replaces an existing file.
            using (Stream theStream = new FileStream(args[0], FileMode.Create))
            {
                new BinaryFormatter().Serialize(theStream, theTable);
            }
            Console.WriteLine("Wrote " + stateCount + " states to " + args[0]);
        }

        private static void AddKeyword(string key, KEYWORDTYPE type, int id)
        {
            // All three lists share this one table keyed by the word, so a word may appear in only
            // one of them.
            theTable.keywordHashTable.Add(key, new Keyword(key, type, id));
        }

        /// <summary>
        /// A new state, logging an error for every char until its transitions are set.
        /// </summary>
        private static int NewState()
        {
            // States are numbered 0, 1, 2, ... in creation order, so stateCount ends as the number
            // of states written.
            int state = stateCount++;
            // Default row: every char, '\0' included, logs an error and stays in this state.
            theTable.setAll(state, (int)ACTION.ErrorLog, state);
            return state;
        }

        private static void Set(int state, string chars, ACTION action, int nextState)
        {
            foreach (char c in chars)
            {
                theTable.setAction(state, c, (int)action);
                theTable.setNextState(state, c, nextState);
            }
        }

        /// <summary>
        /// The action for '\0', the end of the line.
        /// </summary>
        private static void End(int state, ACTION action)
        {
            // Sets only the action. The next state stays as setAll or an earlier call left it, by
            // default this same state.
            theTable.setAction(state, 0, (int)action);
        }

        /// <summary>
        /// Every char 1..255; the transitions set after it override it.
        /// </summary>
        private static void Any(int state, ACTION action, int nextState)
        {
            // Starts at 1 so that '\0' keeps the action given by End or by NewState.
            for (int c = 1; c < 256; c++)
            {
                theTable.setAction(state, c, (int)action);
                theTable.setNextState(state, c, nextState);
            }
        }

        /// <summary>
        /// A string in the quote q: a state inside it and one after its backslash.
        /// </summary>
        private static int Quoted(char q, ACTION endAction, int after)
        {
            // Two fresh states per call, so each quote char at each call site gets its own pair. A
            // string opened with ' ends only at '.
            int inside = NewState();
            int escaped = NewState();
            // Any must come first, because the two Set calls after it override the backslash and
            // the closing quote.
            Any(inside, ACTION.QuoteInside, inside);
            Set(inside, "\\", ACTION.DoNothing, escaped);
            Set(inside, q.ToString(), endAction, after);
            // Any char after a backslash, the quote included, is taken as text and returns inside.
            Any(escaped, ACTION.QuoteBackSlash, inside);
            return inside;
        }

        /// <summary>
        /// An integer or, after '.', a float in an attribute condition.
        /// </summary>
        private static void Number(int state, int A, int AR, int AX)
        {
            // Shared by AI for integers and AF for floats; the chars that end a number lead to the
            // same states in both.
            Set(state, digits, ACTION.DigitalInside, state);
            Set(state, " ", ACTION.DigitalEnd, AR);
            Set(state, "]", ACTION.DigitalLeave, AX);
            Set(state, ")", ACTION.DigitalToParenthesis, AR);
            Set(state, "&|", ACTION.DigitalToOperator, A);
        }

        private static void BuildStates()
        {
            int I = NewState(), FW = NewState(), R = NewState(), B = NewState(), T = NewState(), F = NewState(), P = NewState();
            int L = NewState(), G = NewState(), G2 = NewState(), E = NewState(), K = NewState(), KD = NewState();
            int O = NewState(), OD = NewState(), DV = NewState(), DA = NewState(), DS = NewState();
            int A = NewState(), AN = NewState(), AT = NewState(), AD = NewState(), AK = NewState(), AO = NewState();
            int AE = NewState(), AW = NewState(), AV = NewState(), AI = NewState(), AF = NewState(), AB = NewState();
            int AR = NewState(), AC = NewState(), AX = NewState();
            theTable.setInitialState(I);

            Set(I, "/", ACTION.EnterElementSpace, B);
            Set(I, letters, ACTION.KeyWordBegin, FW);
            End(I, ACTION.DoNothing);
            Set(FW, letters, ACTION.DoNothing, FW);
            Set(FW, " ", ACTION.CheckKeyword, FW);
            // After the "close" keyword every remaining char, '\0' included, is passed over and
            // the rest of the line is not tokenized here.
            theTable.setAll(R, (int)ACTION.DoNothing, R);
            theTable.AddFWKeyword("close", new FWKeyword((int)ACTION.IfExistClose, R, null));

            Set(L, "/", ACTION.SetLayerDifference, L);
            Set(L, "+", ACTION.SetDescendant, L);
            Set(L, ":", ACTION.SetGroup, G);
            Set(L, letters, ACTION.KeyWordBegin, K);
            Set(L, digits, ACTION.DigitalBegin, KD);
            Set(L, "^", ACTION.NoControlNameDef, DV);
            Set(L, ".", ACTION.NoControlClassDef, DV);
            Set(L, "&", ACTION.NoControlIdDef, DV);
            End(L, ACTION.SetAsTopWindow);

            // B starts as a copy of L for all 256 chars, '\0' included. L must be complete before
            // this loop, and B's own Set calls must come after it to override '/', '~', '!' and
            // '<'.
            for (int c = 0; c < 256; c++)
            {
                theTable.setAction(B, c, theTable.getAction(L, c));
                theTable.setNextState(B, c, theTable.getNextState(L, c));
            }
            Set(B, "/", ACTION.SetCSRoot, L);
            Set(B, "~", ACTION.UseCurrentTop, T);
            Set(B, "!", ACTION.GetFocus, F);
            Set(B, "<", ACTION.SetCSParent, P);
            Set(T, "/", ACTION.DoNothing, L);
            End(T, ACTION.GetCurrentTop);
            Set(F, "/", ACTION.SetCSChild, L);
            End(F, ACTION.DoNothing);
            Set(P, "/", ACTION.DoNothing, L);
            End(P, ACTION.SetCEUp);

            Set(G, "*", ACTION.DoNothing, G2);
            End(G, ACTION.SetAsTopWindow);
            Set(G2, ".", ACTION.GetChildren, E);
            Set(G2, "+", ACTION.GetAllChildren, E);
            Set(E, "/", ACTION.DoNothing, L);
            Set(E, "#", ACTION.DoNothing, O);
            End(E, ACTION.DoNothing);

            Set(K, letters + digits, ACTION.DoNothing, K);
            Set(K, "/", ACTION.NoAttribute, L);
            End(K, ACTION.NoAttribute);
            Set(K, "#", ACTION.NoAttribute, O);
            Set(K, "[", ACTION.BeginAttribute, A);
            Set(K, "^", ACTION.KeyControlNameDef, DV);
            Set(K, ".", ACTION.KeyControlClassDef, DV);
            Set(K, "&", ACTION.KeyControlIdDef, DV);
            Set(KD, digits, ACTION.DigitalInside, KD);
            Set(KD, "/", ACTION.NoAttributeDigital, L);
            End(KD, ACTION.NoAttributeDigital);
            Set(KD, "#", ACTION.NoAttributeDigital, O);
            Set(KD, "[", ACTION.BeginAttributeDigital, A);

            Set(O, digits, ACTION.DigitalBegin, OD);
            Set(OD, digits, ACTION.DigitalInside, OD);
            Set(OD, "/", ACTION.SetElementByOrder, L);
            End(OD, ACTION.SetElementByOrder);

            Any(DV, ACTION.UseStrBegin, DS);
            // Set after Any so that '/' and '#' are refused as the first char of an unquoted
            // value.
            Set(DV, "/#", ACTION.ErrorLog, DV);
            foreach (char q in quotes)
                Set(DV, q.ToString(), ACTION.QuoteBegin, Quoted(q, ACTION.UseQuote, DA));
            Set(DA, "^", ACTION.EnterNameDef, DV);
            Set(DA, ".", ACTION.EnterClassDef, DV);
            Set(DA, "&", ACTION.EnterIdDef, DV);
            Set(DA, "/", ACTION.DefEnd, L);
            End(DA, ACTION.DefEnd);
            Set(DA, "#", ACTION.DefEnd, O);
            Any(DS, ACTION.QuoteInside, DS);
            Set(DS, "^", ACTION.UseStrToName, DV);
            Set(DS, ".", ACTION.UseStrToClass, DV);
            Set(DS, "&", ACTION.UseStrToId, DV);
            Set(DS, "/", ACTION.UseStrEnd, L);
            End(DS, ACTION.UseStrEnd);
            Set(DS, "#", ACTION.UseStrEnd, O);

            Set(A, " ", ACTION.DoNothing, A);
            Set(A, "@", ACTION.DoNothing, AT);
            Set(A, "(", ACTION.BeginParenthesis, A);
            Set(A, "!", ACTION.FindNoOperator, AN);
            Set(AN, "(", ACTION.BeginParenthesis, A);
            Set(AT, letters, ACTION.KeyWordBegin, AK);
            Set(AT, digits, ACTION.DigitalBegin, AD);
            Set(AD, digits, ACTION.DigitalInside, AD);
            Set(AD, " ", ACTION.RegisterAttributeD, AO);
            Set(AK, letters + digits, ACTION.DoNothing, AK);
            Set(AK, " ", ACTION.RegisterAttribute, AO);
            Set(AK, "=", ACTION.OperatorEqual, AV);
            Set(AK, "!", ACTION.OperatorNotEqual, AE);
            Set(AO, " ", ACTION.DoNothing, AO);
            Set(AO, "=", ACTION.OperatorEqual, AV);
            Set(AO, "!", ACTION.OperatorNotEqual, AE);
            Set(AO, letters, ACTION.KeyWordBegin, AW);
            Set(AE, "=", ACTION.OperatorEqual, AV);
            Set(AW, letters, ACTION.DoNothing, AW);
            // The word operator after an attribute name must end with a space; any other char
            // falls to the default error.
            Set(AW, " ", ACTION.WordOperatorEnd, AV);

            Set(AV, " ", ACTION.DoNothing, AV);
            foreach (char q in quotes)
                Set(AV, q.ToString(), ACTION.QuoteBegin, Quoted(q, ACTION.QuoteEndElement, AR));
            // '-' may start a number, so negative integers and floats are read.
            Set(AV, digits + "-", ACTION.DigitalBegin, AI);
            Set(AV, letters, ACTION.KeyWordBegin, AB);
            Number(AI, A, AR, AX);
            // '.' is set only on AI, so a second '.' inside AF falls to the default error.
            Set(AI, ".", ACTION.ToFloat, AF);
            Number(AF, A, AR, AX);
            Set(AB, letters, ACTION.DoNothing, AB);
            Set(AB, " ", ACTION.BoolEnd, AR);
            Set(AB, "]", ACTION.BoolLeave, AX);
            Set(AB, ")", ACTION.BoolToParenthesis, AR);
            Set(AB, "&|", ACTION.BoolToOperator, A);

            Set(AR, " ", ACTION.DoNothing, AR);
            Set(AR, "]", ACTION.EndAttribute, AX);
            Set(AR, ")", ACTION.EndParenthesis, AR);
            Set(AR, "&|", ACTION.ToOperator, A);
            Set(AR, letters, ACTION.KeyWordBegin, AC);
            Set(AC, letters, ACTION.DoNothing, AC);
            // A word operator between conditions must end with a space before the next condition
            // starts in A.
            Set(AC, " ", ACTION.ConditionOperatorEnd, A);
            Set(AX, "/", ACTION.SearchElement, L);
            End(AX, ACTION.SearchElement);
            Set(AX, "#", ACTION.SearchElement, O);
        }
    }
}

using System;
using System.Collections;
namespace BizRunner
{
    /**
     * state 0 is for read char. else for string&bool&num
     * 
     */
    [Serializable]
    public class Keyword
    {
        private String theKey;
        public KEYWORDTYPE type;
        public int Id;
        public Keyword(String str,KEYWORDTYPE theType, int theID)
        {
            theKey = str;
            type = theType;
            Id = theID;
        }
        // 用 ui automation 探测加上 gui 交互， 自制任意id的extension 到 auto.id(class,number=number)
        public static Keyword SetById(int id)
        {
            // Ids below 30000 are taken as offsets, so 5 becomes 30005. Inputs from 1001 to 29999
            // land above 31000 and give null, which callers must handle.
            if (id < 30000) id += 30000;
            if (id > 31000) return null; // need catch
            return new Keyword(null, KEYWORDTYPE.AttributeProperty, id);
        }
    }
    [Serializable]
    public class StateTable
    {

        public Hashtable InternFuncTable = new Hashtable(StringComparer.OrdinalIgnoreCase);
        public String[] controlTypeStr = new String[40];
        public String[] backSlashStr = new String[128];
        public Hashtable keywordHashTable = new Hashtable(128, StringComparer.OrdinalIgnoreCase);
        public Hashtable FWKeywordHT = new Hashtable(256, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// very old data
        /// normally, it is a [512,128,512] area in memory
        ///   state number
        ///      |   char value
        ///      |    |    output
        ///      |    |      |
        /// to simplizity, I change it to a 1-d array. storage = [512,128,1024]
        ///  so the output is at storage[state * 512 + value * 2], and the next state is at storage [state * 512 + value * 2 +1]
        /// </summary>
        int[] stateArray = new int[512 * 128 * 2]; // first array is the state, second array is the charValue, 3rd array saves the action and nextstate. ( 8 bit achcepts all the ascii char)

        int initialState = 0;
        public void setAction(int currentState, int theCharValue, int action)
        {
            // Any char above 255 shares the entry for 128, so all such chars get one action.
            if (theCharValue > 255) theCharValue = 128;
            // Each state takes 512 ints, with the action at the even slot and the next state at
            // the odd one. For state 2 and 'A' (65), the action is at 2*512+130 = 1154 and the
            // next state is at 1155. With 131072 ints, the state must be 0..255 and the char value
            // must not be negative.
            stateArray[currentState * 256 * 2 + theCharValue * 2] = action;
        }

        public int getAction(int currentState, int theCharValue)
        {
            if (theCharValue > 255) theCharValue = 128;
            return stateArray[currentState * 256 * 2 + theCharValue * 2];
        }

        public void setNextState(int currentState, int theCharValue, int nextState)
        {
            if (theCharValue > 255) theCharValue = 128;
            stateArray[currentState * 256 * 2 + theCharValue * 2 + 1] = nextState;
        }

        public int getNextState(int currentState, int theCharValue)
        {
            if (theCharValue > 255) theCharValue = 128;
            return stateArray[currentState * 256 * 2 + theCharValue * 2 + 1];
        }

        public void setInitialState(int theState)
        {
            initialState = theState;
        }

        public int getInitialState()
        {
            return initialState;
        }

        public void setAll(int currentState, int action, int nextState)
        {
            // This covers 0..255, which includes the 128 slot that higher chars fall back to.
            for (int i = 0; i < 256; i++)
            {
                setNextState(currentState, i, nextState);
                setAction(currentState, i, action);
            }
        }

        public void AddFWKeyword(String key, FWKeyword keyword)
        {
            // Hashtable.Add throws on a key already present, compared ignoring case.
            FWKeywordHT.Add(key, keyword);
        }

        public void TestHT()
        {
            Keyword keyword = (Keyword)keywordHashTable["button"];
            if (keyword == null)
            {
                SysaZo.w.W("no such word. Culture");
                return;

            }
            SysaZo.w.W("it is: " + keyword.Id + ":" + keyword.type);
        }

        public void TestFWAlias()
        {
            for (int i = 0; i < backSlashStr.Length; i++)
            {
                // The index is the char this alias is stored under.
                if (backSlashStr[i] != null) SysaZo.w.W((char)i + ":" + backSlashStr[i] + "; ");
            }
        }

        public void TestControlType()
        {
            for (int i = 0; i < controlTypeStr.Length; i++)
            {
                SysaZo.w.W(i + ":" + controlTypeStr[i]);
            }
        }
    }
    [Serializable]
    public class FWKeyword
    {
        public ACTION action;
        public int nextState;
        public String code;// need to clean this variable when app starts
        public object param;
        public FWKeyword(int action, int nextState, object parameter)
        {
            this.action = (ACTION)action;
            this.nextState = nextState;
            param = parameter;
        }
        public FWKeyword(String code) // for the method. just store the code to run
        {
            // This entry only carries code, so it never acts and goes back to state 0.
            action = ACTION.DoNothing;
            nextState = 0;
            this.code = code;
        }
    }
}

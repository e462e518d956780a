using System;
using System.Windows.Forms;
using System.IO;
using SysaZo;

namespace BizRunner
{
	public class Program
	{
		public static string installDir = "c:\\bizat";
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			string dir = (string)BizLib.GetRegistryValue("BizRunnerDir");
			if (dir != null) installDir = dir;
			string automatonFile = Directory.GetCurrentDirectory()+"\\theautomaton.ser";
			if (!File.Exists(automatonFile))
			{
				automatonFile = installDir+"\\bizrunner\\theautomaton.ser";
				if (!File.Exists(automatonFile))
				{
					MessageBox.Show("Could not find the automaton file.");
					return ;
				}
			}
			LineInterpret.InitializeAutomaton(automatonFile);
            ByUIA.Startup();
			MainWindow newForm = new MainWindow();
			newForm.ShowDialog();
		}
	}
	public class BizVar
	{
		public static BizVar SS=new BizVar();
		public static BizVar[] dVars;
		public VARTYPE type;
		public string param;
		public int order;
		public object value;
		public static void SetSS(bool b)
		{
			SS.value = b;
			SS.type = VARTYPE.Bool;
		}
		public static string preparedStr = "";
	}
}

// Stands in for Visual Studio, and is not it: it loads an add-in from its .AddIn file and answers,
// by name, only the members of Visual Studio's automation objects that the add-in calls.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Extensibility;

namespace DevEnv
{
	public class DevEnv : Form
	{
		public readonly ToolStripMenuItem Tools = new ToolStripMenuItem("Tools");
		public readonly TextBox Output = new TextBox { Multiline = true, Dock = DockStyle.Fill };
		public readonly object AddIn;

		public DevEnv(string addInFile, ext_ConnectMode connectMode)
		{
			MainMenuStrip = new MenuStrip();
			MainMenuStrip.Items.Add(Tools);
			Controls.Add(Output);
			Controls.Add(MainMenuStrip);

			XmlDocument Description = new XmlDocument();
			Description.Load(addInFile);
			string ClassName = Description.GetElementsByTagName("FullClassName")[0].InnerText;
			string AssemblyFile = Description.GetElementsByTagName("Assembly")[0].InnerText;
			AddIn = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(addInFile)), AssemblyFile)).CreateInstance(ClassName);

			Array Custom = new object[0];
			((IDTExtensibility2)AddIn).OnConnection(Automation.Of(ApplicationMember), connectMode, Automation.Of((Name, Args) => null), ref Custom);
		}

		/// <summary>
		/// The application; what its properties return (ToolWindows.OutputWindow.OutputWindowPanes,
		/// CommandBars["MenuBar"].Controls["Tools"].CommandBar, Commands, Windows) is the same.
		/// </summary>
		private object ApplicationMember(string name, object[] args)
		{
			switch (name)
			{
				case "Add":
					return Automation.Of((PaneMember, Text) => { Output.AppendText((string)Text[0]); return null; });
				case "AddNamedCommand2":
					// Any call on the returned command adds its item to this Tools menu, whatever
					// command bar the call names, whereas Visual Studio's AddControl places the
					// control on the command bar that is passed to it.
					return Automation.Of((CommandMember, Control) => { AddCommand(AddIn.GetType().FullName + "." + args[1], (string)args[2]); return null; });
				case "CreateToolWindow2":
					Form Window = new Form { Text = (string)args[3], Height = 500 };
					Control Hosted = (Control)Assembly.LoadFrom((string)args[1]).CreateInstance((string)args[2]);
					Hosted.Dock = DockStyle.Fill;
					Window.Controls.Add(Hosted);
					args[5] = Hosted;
					// The returned window treats every member call as setting its visibility from
					// the first argument, unlike a Visual Studio Window, whose other members such
					// as Caption do other things.
					return Automation.Of((WindowMember, Visible) => { Window.Visible = (bool)Visible[0]; return null; });
				default:
					return Automation.Of(ApplicationMember);
			}
		}

		/// <summary>A Tools menu item that runs the command as Visual Studio does.</summary>
		private void AddCommand(string commandName, string buttonText)
		{
			Tools.DropDownItems.Add(buttonText, null, (sender, e) =>
			{
				IDTCommandTarget Target = (IDTCommandTarget)AddIn;
				vsCommandStatus Status = vsCommandStatus.vsCommandStatusUnsupported;
				object Text = null, In = null, Out = null;
				bool Handled = false;
				Target.QueryStatus(commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref Status, ref Text);
				if ((Status & vsCommandStatus.vsCommandStatusEnabled) != 0)
					Target.Exec(commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref In, ref Out, ref Handled);
			});
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new DevEnv(args[0], ext_ConnectMode.ext_cm_AfterStartup));
		}
	}

	/// <summary>An automation object of any interface, whose members a function answers by name.</summary>
	public class Automation : RealProxy, IRemotingTypeInfo
	{
		private readonly Func<string, object[], object> Answer;

		private Automation(Func<string, object[], object> answer) : base(typeof(IDisposable))
		{
			Answer = answer;
		}

		public static object Of(Func<string, object[], object> answer)
		{
			return new Automation(answer).GetTransparentProxy();
		}

		public string TypeName { get; set; }

		public bool CanCastTo(Type fromType, object o)
		{
			return true;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage Call = (IMethodCallMessage)msg;
			object[] Args = Call.Args;
			return new ReturnMessage(Answer(Call.MethodName, Args), Args, Args.Length, Call.LogicalCallContext, Call);
		}
	}
}

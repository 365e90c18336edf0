/*
 * Lets the user pick native images and browse them. The button's multi-select dialog passes each
 * file to OpenImage, which builds an ImageInformation and a tree node that holds it. Selecting any
 * node shows that image's information in the property grid. Reading errors go to Connect.WriteLine
 * instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.PlatformInvoke;
using System.Windows.Forms;

namespace Bralerix.AddIns.VisualStudio.NativeObjectBrowser
{
	/// <summary>The control that Connect.Exec hosts in the Native Object Browser tool window.</summary>
	[ComVisible(true)]
	public class BrowserDocumentControl : UserControl
	{
		private Button OpenButton;
		private OpenFileDialog OpenDialog;
		private TreeView ImageTree;
		private PropertyGrid InformationGrid;

		#region Construction & Initialization
		public BrowserDocumentControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Events
		/// <summary>
		/// Adds a node for the image, with a child node for each function that it exports.
		/// </summary>
		public void OpenImage(string fileName)
		{
			try
			{
				ImageInformation Information = new ImageInformation(fileName);
				// Tag keeps the ImageInformation so that ImageTree_AfterSelect can reach it from
				// this node or from any of its children.
				TreeNode ImageNode = new TreeNode(Information.Image.Name) { Tag = Information };
				foreach (string Method in Information.Methods)
					ImageNode.Nodes.Add(Method);
				ImageTree.Nodes.Add(ImageNode);
			}
			catch (Exception ex)
			{
				Connect.WriteLine("Error: " + ex.Message);
			}
		}

		private void OpenButton_Click(object sender, EventArgs e)
		{
			if (OpenDialog.ShowDialog() == DialogResult.OK)
				foreach (string FileName in OpenDialog.FileNames)
					OpenImage(FileName);
		}

		private void ImageTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// A function's node shows the information of its image.
			InformationGrid.SelectedObject = (e.Node.Parent ?? e.Node).Tag;
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Docking goes from the last added control to the first, so the button takes the top and
		/// the grid the bottom before the tree fills what is left.
		/// </summary>
		private void InitializeComponent()
		{
			this.OpenButton = new Button();
			this.OpenDialog = new OpenFileDialog();
			this.ImageTree = new TreeView();
			this.InformationGrid = new PropertyGrid();
			this.SuspendLayout();
			this.OpenButton.Dock = DockStyle.Top;
			this.OpenButton.Text = "Open Image...";
			this.OpenButton.Click += new EventHandler(this.OpenButton_Click);
			this.OpenDialog.Filter = "Native Images (*.dll;*.exe)|*.dll;*.exe";
			this.OpenDialog.Multiselect = true;
			this.ImageTree.Dock = DockStyle.Fill;
			this.ImageTree.AfterSelect += new TreeViewEventHandler(this.ImageTree_AfterSelect);
			this.InformationGrid.Dock = DockStyle.Bottom;
			this.InformationGrid.Height = 120;
			this.Controls.Add(this.ImageTree);
			this.Controls.Add(this.InformationGrid);
			this.Controls.Add(this.OpenButton);
			this.ResumeLayout(false);
		}
		#endregion
	}
}

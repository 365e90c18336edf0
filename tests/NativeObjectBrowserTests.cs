using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.PlatformInvoke;
using Xunit;

namespace Bralerix.AddIns.VisualStudio.NativeObjectBrowser.Tests
{
	public class ImageInformationTests
	{
		public static string SqliteImage(string runtime)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", runtime, "native", "e_sqlite3.dll");
		}

		[Theory]
		[InlineData("win-x86")] // PE32
		[InlineData("win-x64")] // PE32+
		public void ListsTheExportTableInItsOrder(string runtime)
		{
			ImageInformation Information = new ImageInformation(SqliteImage(runtime));
			Assert.Contains("sqlite3_open", Information.Methods);
			Assert.Equal(Information.Methods.OrderBy(Name => Name, StringComparer.Ordinal), Information.Methods);
		}

		[Fact]
		public void ImageWithoutExportTableHasNoMethods()
		{
			Assert.Empty(new ImageInformation(typeof(Connect).Assembly.Location).Methods);
		}
	}
}

/*
 * Builds project folders under the test's data folder and calls the editor classes directly,
 * checking the project list, bundle ids and the general settings defaults.
 */
using System;
using System.IO;
using BrineRix;
using Xunit;

public class EditorToolTests : SceneTest
{
	[Fact]
	public void ResetTakesTheProjectHoldingDotProjectAsCurrent()
	{
		// resetProjects reads Assets/AllProjects relative to the current directory, so the test
		// moves there and the finally block moves back for later tests.
		string folder = Environment.CurrentDirectory;
		Directory.CreateDirectory(Data + "/Assets/AllProjects/Alpha");
		Directory.CreateDirectory(Data + "/Assets/AllProjects/Beta/.Project");
		Environment.CurrentDirectory = Data;
		try
		{
			ProjectManager manager = UnityEngine.ScriptableObject.CreateInstance<ProjectManager>();
			manager.resetProjects();
			// Each folder under AllProjects is one project, and Beta is current because only it
			// holds a .Project folder.
			Assert.Equal(2, manager.Projects.Count);
			Assert.Equal("Beta", manager.currentProjectCode);
			Assert.Equal("Project Alpha", manager.getProjectFromCode("Alpha").name);
			// An unknown code yields a project with an empty code rather than null.
			Assert.Equal(string.Empty, manager.getProjectFromCode("Gamma").code);

			Directory.Delete(Data + "/Assets/AllProjects/Beta/.Project");
			manager.resetProjects();
			Assert.Equal(CL_Project.NONE.code, manager.currentProjectCode);
		}
		finally
		{
			Environment.CurrentDirectory = folder;
		}
	}

	[Fact]
	public void BundleIdDropsSpacesAndUnderscoresAndLowerCases()
	{
		// "New_York 2" loses its underscore and space and is lower-cased to newyork2 after the
		// fixed prefix.
		Assert.Equal("com.brinerix.speedcamnewyork2", ProjectManager.Instance.getBundleIDFromProjectCode("New_York 2"));
	}

	[Fact]
	public void SettingsWarnOnceWhileADefaultIsInPlaceAndReloadDropsWhatWasSet()
	{
		Assert.Equal("com.quadabex.battlefieldinterstellar", CL_GeneralGameSettings.getPackageIDAndroid());
		Assert.Equal(string.Empty, CL_GeneralGameSettings.getVersion());
		// Two getter calls on defaults leave the warning text in the log just once.
		Assert.Equal(1, Log.ToString().Split(new[] { "General Game Settings!" }, StringSplitOptions.None).Length - 1);

		CL_GeneralGameSettings.Instance.setVersion("1.2");
		CL_GeneralGameSettings.Instance.setPackageIDiOS("com.example.speedcam");
		Assert.Equal("1.2", CL_GeneralGameSettings.getVersion());
		Assert.Equal("com.example.speedcam", CL_GeneralGameSettings.getPackageIDiOS());

		// ReloadInstance drops the version set above, so the getter returns empty again.
		CL_GeneralGameSettings.ReloadInstance();
		Assert.Equal(string.Empty, CL_GeneralGameSettings.getVersion());
	}
}

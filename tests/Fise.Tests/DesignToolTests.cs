/*
 * Drives the magazine design tool through key presses, mouse drags and clicks, and checks where
 * drawn rectangles snap, how the area panel's settings attach to a rectangle, and which page JSON
 * files are written and read back. Each test gets a fresh temporary folder holding the data folder
 * and a small PNG header. The constructor makes that folder the current directory so the relative
 * Data paths resolve there, and Dispose switches back before deleting it.
 */
using System;
using System.IO;
using EduUtils.Interface.VirtualRevista;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The design tool in a scratch working folder laid out as the project's Assets.</summary>
public class DesignToolTests : EngineTest, IDisposable
{
    const string Data = "Assets/fise-interactive-games-common/Resources/GameJSONData/";
    readonly string home = Directory.GetCurrentDirectory(), dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    AreaTypePanel panel;
    Button save;
    VirtualRevista revista;

    public DesignToolTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, Data));
        Directory.CreateDirectory(Path.Combine(dir, "Resources/Draw"));
        // PNG signature and IHDR: 720 x 900.
        File.WriteAllBytes(Path.Combine(dir, "Resources/Draw/rect.png"), new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 2, 208, 0, 0, 3, 132 });
        Directory.SetCurrentDirectory(dir);
        Open("Magazine", () =>
        {
            // A half height of 4.5 world units makes the view span y -4.5 to 4.5, the range Mouse
            // maps onto screen y 0 to 900.
            Go("camera").AddComponent<Camera>().orthographicSize = 4.5f;
            panel = Go("panel").AddComponent<AreaTypePanel>();
            GameObject root = panel._root = Go("root", panel.gameObject);
            panel._gameToggle = Go("game", root).AddComponent<Toggle>();
            panel._imageToggle = Go("image", root).AddComponent<Toggle>();
            panel._imageFields = new[] { Go("left", root).AddComponent<InputField>(), Go("right", root).AddComponent<InputField>() };
            panel._removeButton = Go("remove", root).AddComponent<Button>();
            root.SetActive(false);
            GameObject rect = Host.Prefab("rect");
            rect.AddComponent<LineRenderer>();
            var tool = Go("tool").AddComponent<DrawManager>();
            tool._rectPreafab = rect.AddComponent<DrawRectController>();
            tool._areaTypePanel = panel;
            tool._saveButton = save = Go("save").AddComponent<Button>();
            tool._vRevista = revista = Go("revista").AddComponent<VirtualRevista>();
        });
        Host.Step();
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(home);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Converts world point (x, y) to screen pixels with (720, 450) as the centre and 100 pixels
    /// per unit, so (1, -1) becomes (820, 350).
    /// </summary>
    static void Mouse(float x, float y) => Input.mousePosition = new Vector3(720 + x * 100, 450 + y * 100);

    /// <summary>M, then a drag in world units from (x0, y0) to (x1, y1), released there.</summary>
    static DrawRectController Draw(float x0, float y0, float x1, float y1)
    {
        Input.PressKey(KeyCode.M);
        Host.Step();
        // The rectangles are collected after M's frame and before the drag, so the last entry is
        // still returned when the release destroys it, and such a controller then compares false.
        DrawRectController[] rects = GameObject.FindObjectsOfType<DrawRectController>();
        Mouse(x0, y0);
        Input.PressMouseButton(0);
        Host.Step();
        Mouse(x1, y1);
        Host.Step();
        Input.ReleaseMouseButton(0);
        Host.Step();
        return rects[rects.Length - 1];
    }

    static AreaHandler[] Areas() => GameObject.FindObjectsOfType<AreaHandler>();

    void Fields(string left, string right)
    {
        panel._imageFields[0].text = left;
        panel._imageFields[1].text = right;
    }

    [Fact]
    public void ReleaseSnapsToItsHalfAndAnOlderAreaClickRemovesIt()
    {
        // The drag spans x -2 to 1 and y -1 to 2; the rectangle keeps the dragged height 3 centred
        // at y 0.5 but takes the whole 7.2-wide left half, centred at x -3.6.
        DrawRectController a = Draw(1, -1, -2, 2);
        Assert.Equal("(x:-3.60, y:0.50, width:7.20, height:3.00)", a.drawRect.ToString());
        Assert.Equal(PageSide.LEFT, a.PageSide);
        AreaHandler area = Areas()[0];
        Assert.True(area.transform.position == new Vector3(-3.6f, .5f));
        Host.Click(area.gameObject);
        Host.Step();
        // Clicking the only, newest area leaves its rectangle; once a second area exists, the same
        // click deletes it.
        Assert.True(a);

        Assert.Equal(PageSide.RIGHT, Draw(-1, -2, 2, 0).PageSide);
        Host.Click(area.gameObject);
        Host.Step();
        Assert.False(a);
        Assert.Single(Areas());

        // A drag released below the spread stops at its bottom edge.
        Assert.Equal("(x:3.60, y:-1.25, width:7.20, height:6.50)", Draw(1, 2, 2, -6).drawRect.ToString());
        // Neither drag leaves a rectangle: the first is 0.5 wide, and the second lies wholly left
        // of the spread's x -7.2 edge.
        Assert.False(Draw(1, 1, 1.5f, 3));
        Assert.False(Draw(-10, 0, -8, 2));
        Assert.Equal(2, Areas().Length);
    }

    [Fact]
    public void PanelSettingsGoToTheRectOnMAndRemoveDeletesIt()
    {
        DrawRectController a = Draw(-5, -3, -1, 3);
        Assert.True(panel._root.activeSelf);
        panel._gameToggle.isOn = true;
        Fields("L", "R");
        // Pressing M again hands the panel's current toggle and field values to the previous
        // rectangle a, and moves the panel to the new rectangle b.
        DrawRectController b = Draw(1, -3, 5, 2);
        Assert.Equal(PageAreaType.GAME, a.PageAreaType);
        Assert.Equal(new[] { "L", "R" }, a._images);
        Assert.True(panel._root.transform.position == (Vector3)b.drawRect.position);

        panel._removeButton.onClick.Invoke();
        Host.Step();
        Assert.False(b);
        Assert.Single(Areas());
        Assert.False(panel._root.activeSelf);
    }

    [Fact]
    public void SaveWritesWhatThePageLoadsAndResetClearsAll()
    {
        Draw(-5, -3, -1, 3);
        panel._gameToggle.isOn = true;
        Fields("L", "R");
        Draw(1, -3, 5, 1);
        panel._gameToggle.isOn = false;
        Fields("x", "y");
        // Saving applies the panel's current values to the newest rectangle, clears all areas and
        // writes Page1.json with one definition per rectangle in the order they were drawn.
        save.onClick.Invoke();
        Host.Step();
        Assert.Empty(Areas());
        var defs = JsonUtility.FromJson<PageAreaJsonHelper>(File.ReadAllText(Data + "Page1.json")).areaDefinitions;
        Assert.Equal((PageAreaType.GAME, PageSide.LEFT, "R"), (defs[0].type, defs[0].side, defs[0].rightImage));
        Assert.Equal((PageAreaType.IMAGE, PageSide.RIGHT, "x"), (defs[1].type, defs[1].side, defs[1].leftImage));
        Assert.True(PageController.Instance.LoadPageMetadata(1));
        // Draw(1, -3, 5, 1) spans y -3 to 1, so the reloaded area sits at y -1 with height 4 in
        // the right half.
        Assert.True(Areas()[1].transform.position == new Vector3(3.6f, -1));
        Assert.Equal(new Vector2(7.2f, 4).ToString(), Areas()[1].areaCollider.size.ToString());

        Draw(1, -3, 5, 1);
        Input.PressKey(KeyCode.R);
        Host.Step();
        Assert.Empty(Areas());
        Assert.Empty(GameObject.FindObjectsOfType<DrawRectController>());
        // After R removes every area and rectangle, saving writes no Page2.json; saving once a
        // rectangle exists does.
        save.onClick.Invoke();
        Assert.False(File.Exists(Data + "Page2.json"));
        Draw(1, -3, 5, 1);
        save.onClick.Invoke();
        Assert.True(File.Exists(Data + "Page2.json"));
    }

    [Fact]
    public void PageChangeSavesThePageAndPrefillsFromTheNewOne()
    {
        Draw(-5, -3, -1, 3);
        panel._imageToggle.isOn = true;
        Fields("L", "R");
        // Turning the page saves the open page's rectangles as Page1.json and clears the areas.
        revista.GoToPage(3);
        Host.Step();
        Assert.Empty(Areas());
        Assert.True(File.Exists(Data + "Page1.json"));

        revista.GoToPage(1);
        panel._gameToggle.isOn = true;
        Fields("", "");
        Draw(1, -3, 5, 1);
        // Drawing on page 1 again refills the panel from that page's saved data, replacing the
        // game toggle and blank fields set just before.
        Assert.Equal((false, true, "L", "R"), (panel._gameToggle.isOn, panel._imageToggle.isOn, panel._imageFields[0].text, panel._imageFields[1].text));

        // A page without data prefills nothing.
        revista.GoToPage(5);
        Fields("", "");
        Draw(1, -3, 5, 1);
        Assert.Equal("", panel._imageFields[0].text);
    }
}

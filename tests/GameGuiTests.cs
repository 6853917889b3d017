/*
 * Drives GameGUI's create, update, call and remove methods through simulated frames and clicks,
 * and reads the results from GUI.screen, the list of what the last frame drew. Gui resets the
 * engine, builds a GameGUI on a new object and steps once before returning. Each test steps again
 * after its calls before it checks the screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The GameGUI calls that the game itself does not make, driven by frames.</summary>
public class GameGuiTests
{
    private static GameGUI Gui()
    {
        Engine.Reset();
        GameGUI gui = Scenes.Gui(new GameObject("GUI"));
        Engine.Step();
        return gui;
    }

    [Fact]
    public void WarningsAndQuestionsRunTheFunctionOfTheAreaTapped()
    {
        GameGUI gui = Gui();
        int ok = 0, yes = 0, no = 0;
        gui.createWarning("warning", "No signal", () => ok++);
        Engine.Step();
        // The warning text is drawn from x 206 to 634 and from y 48 to 431. Of the two clicks that
        // follow, exactly one runs the function.
        Assert.Equal("(206, 48, 428, 383)", GUI.screen.Single(d => d.text == "No signal").rect.ToString());
        Play.Click(100, 100);
        Play.Click(400, 360);
        Assert.Equal(1, ok);
        gui.removeWarning("warning");

        gui.createQuestion("question", "Quit?", () => yes++, () => no++);
        // A click at x 490 runs the yes function and a click at x 340 runs the no function, once
        // per click, which gives the counts 1 and 2.
        Play.Click(490, 330);
        Play.Click(340, 330);
        Play.Click(340, 330);
        Assert.Equal(1, yes);
        Assert.Equal(2, no);
        gui.removeQuestion("question");
        Engine.Step();
        Assert.Empty(GUI.screen);
    }

    [Fact]
    public void StoryDrawsItsTextInTheFirstRectAndItsBackgroundInTheSecond()
    {
        GameGUI gui = Gui();
        gui.createStory("story", new System.Collections.Generic.List<string> { "Hello" }, true, 10, 20, 30, 40, new GUIStyle(),
            100, 200, 300, 100, Resources.Load<Texture2D>("GUI/bg"), () => { }, () => { }, "Jump", 0, 0, 5, 5, Resources.Load<Texture2D>("GUI/face"));
        Engine.Step();
        // The first rect passed to createStory frames the text and the second frames the
        // background texture, which Play.Drawn finds by name.
        Assert.Equal("(10, 20, 30, 40)", GUI.screen.Single(d => d.text == "Hello").rect.ToString());
        Assert.Equal("(100, 200, 300, 100)", Play.Drawn("bg").rect.ToString());
    }

    [Fact]
    public void InformationFadesInHoldsFadesOutAndGoesAfterItsDelay()
    {
        GameGUI gui = Gui();
        gui.createInformation("saved", "Game saved", 4);
        // With a delay of 4, alpha is checked at 1, 2.1 and 3 seconds (about 0.5, 0.9 and 0.25),
        // and the label is gone by 4.1 s. The last argument of each Assert.Equal is the number of
        // decimal places compared.
        Play.Wait(1);
        Assert.Equal(0.5f, GUI.screen.Single().alpha, 1);
        Play.Wait(1.1f);
        Assert.Equal(0.9f, GUI.screen.Single().alpha, 2);
        Play.Wait(0.9f);
        Assert.Equal(0.25f, GUI.screen.Single().alpha, 2);
        Play.Wait(1.1f);
        Assert.Empty(GUI.screen);
    }

    [Fact]
    public void ButtonsLabelsAndImagesAreDrawnCalledUpdatedAndRemoved()
    {
        GameGUI gui = Gui();
        int calls = 0;
        gui.createButton("text", 30, 10, 10, 100, 50, "OK", () => calls++);
        gui.createButton("area", new Rect(500, 10, 100, 50), () => calls += 10);
        gui.createImageButton("icon", 10, 300, 50, 50, Resources.Load<Texture2D>("GUI/a"), () => calls += 100);
        gui.createImageLabel("badge", Resources.Load<Texture2D>("GUI/badge"), 200, 10, 40, 40);
        gui.createLabel("score", "12", 300, 10, 50, 20, new GUIStyle(), 20, true);
        gui.createImage("logo", Resources.Load<Texture2D>("GUI/logo"), 0, 400, 100, 100);
        Engine.Step();
        // Draw order follows the kind of element rather than the order of creation: images first,
        // then labels, then buttons. The button made from a bare Rect draws nothing.
        Assert.Equal(new[] { "image [logo]", "label [badge]", "label", "button", "button [a]" },
            GUI.screen.Select(d => d.kind + (d.texture != null ? " [" + d.texture + "]" : "")).ToArray());

        Play.Click(50, 30);
        Play.Click(550, 30);
        gui.callButtonFunction("text");
        gui.setButtonEnabled("text", false);
        gui.callButtonFunction("text");
        Play.Click(50, 30);
        // The total of 12 is 1 from clicking the text button, 10 from clicking the Rect area and 1
        // from callButtonFunction. Once the text button is disabled, neither a call nor a click
        // adds anything.
        Assert.Equal(12, calls);

        // Input.Click uses a bottom-left origin, so Screen.height - 320 is 320 from the top. That
        // point is inside the icon button at (10, 300, 50, 50), while (300, 300) is over no
        // button.
        Input.Click(30, Screen.height - 320);
        Assert.True(gui.isCursorOverButtons());
        Input.Click(300, Screen.height - 300);
        Assert.False(gui.isCursorOverButtons());

        gui.updateLabel("score", new Rect(1, 2, 3, 4));
        gui.updateLabelY("score", 5);
        gui.updateImage("logo", Resources.Load<Texture2D>("GUI/logo2"));
        gui.updateButton("icon", Resources.Load<Texture2D>("GUI/b"));
        Engine.Step();
        // updateLabelY changes only y, so the rect set just before becomes (1, 5, 3, 4).
        Assert.Equal("(1, 5, 3, 4)", GUI.screen.Single(d => d.text == "12").rect.ToString());
        Assert.NotNull(Play.Drawn("logo2"));
        Assert.NotNull(Play.Drawn("b"));

        gui.removeButton("icon");
        gui.removeLabel("score");
        gui.removeLabel("badge");
        gui.removeImage("logo");
        Engine.Step();
        Assert.Empty(GUI.screen);
    }
}

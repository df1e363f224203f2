/*
 * Each test gets a fresh Plugin, as xUnit creates a class instance per test, and checks what a
 * player would see: popups, cell digits and colours, images, font sizes, the clock and the region
 * lines. Cell takes the unnamed buttons Button1 to Button25 as the grid in row order, and Puzzle
 * finds the shown puzzle in data5i.txt by its givens to get its answer. Time moves only with wait
 * commands, so each clock check is exact.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Host;
using Xunit;

// every test drives syrilia.App through the host, as a player would
public class GameTests
{
    readonly Plugin p = new Plugin();

    /// <summary>
    /// The cast through object lets T be any type; an unknown name throws KeyNotFoundException and
    /// a wrong type InvalidCastException, failing the test.
    /// </summary>
    T El<T>(string name) => (T)(object)p.Names()[name];
    Button Cell(int i) => El<Button>("Button" + (i + 1));
    /// <summary>
    /// A cell holding no digit gives '0', so a fresh puzzle's grid equals its question's first 25
    /// characters.
    /// </summary>
    string Grid() => string.Concat(Enumerable.Range(0, 25).Select(i => Cell(i).Content as string is { Length: 1 } s ? s : "0"));
    string Timer() => El<TextBlock>("gtimer").Text;
    bool Open(string popup) => El<Popup>(popup).IsOpen;
    Color Colour(int i) => ((SolidColorBrush)Cell(i).Foreground).Color;
    string Image(string rect) => ((BitmapImage)((ImageBrush)El<Rectangle>(rect).Fill).ImageSource).UriSource.OriginalString;

    // the data file's question and answer lines of the puzzle on the page, found by its givens
    string[] Puzzle()
    {
        // Givens are the disabled cells; every enabled cell counts as 0 whatever it holds, so the
        // lookup works mid-game.
        var givens = string.Concat(Enumerable.Range(0, 25).Select(i => Cell(i).IsEnabled ? "0" : (string)Cell(i).Content));
        var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data5i.txt"));
        // Chunk(2) pairs each question with the answer line after it; Single fails unless exactly
        // one question starts with these givens.
        return lines.Chunk(2).Single(pair => pair[0].StartsWith(givens));
    }

    string Question() => Puzzle()[0].Substring(0, 25);
    /// <summary>
    /// The next digit round from 5 to 1: '3' gives '4', '5' gives '1', never the digit itself.
    /// </summary>
    static char Wrong(char n) => (char)('1' + (n - '1' + 1) % 5);

    int[] Empty() => Enumerable.Range(0, 25).Where(i => Cell(i).IsEnabled).ToArray();

    void Play()
    {
        p.Do("click Startgame");
        p.Do("click gamestart");
    }

    void Enter(int cell, char n)
    {
        // A cell that is hidden or disabled makes Do answer with "can't", so this also checks the
        // cell is open to input.
        Assert.DoesNotContain("can't", p.Do("click Button" + (cell + 1)));
        p.Do("click num" + n);
    }

    void Solve()
    {
        var answer = Puzzle()[1];
        foreach (var i in Empty()) Enter(i, answer[i]);
        // The solved popup opens between 0.05 and 0.1 seconds after the last right entry, so 0.2
        // is enough.
        p.Do("wait 0.2");
    }

    [Fact]
    public void StartShowsTheStartPageAndTheCellsInTheAppsStyle()
    {
        var page = Assert.IsType<syrilia.Page>(p.App.RootVisual);
        Assert.True(Open("startpage"));
        var style = Assert.IsType<Style>(Application.Current.Resources["buttonstyle"]);
        for (int i = 0; i < 25; i++)
        {
            Assert.Same(style, Cell(i).Style);
            // Cell i sits at column i mod 5 and row i / 5, 65 apart: cell 7 is at left 330, top
            // 130.
            Assert.Equal(200.0 + i % 5 * 65, Cell(i).GetValue(Canvas.LeftProperty));
            Assert.Equal(65.0 + i / 5 * 65, Cell(i).GetValue(Canvas.TopProperty));
        }
    }

    [Fact]
    public void PlayStartsAPuzzleWithItsGivensRegionsAndClock()
    {
        p.Do("click Startgame");
        Assert.True(Open("ginst"));
        Assert.False(Open("startpage"));
        p.Do("click gamestart");
        Assert.False(Open("ginst"));
        var question = Puzzle()[0];
        for (int i = 0; i < 25; i++)
        {
            Assert.Equal(question[i] == '0' ? "" : question.Substring(i, 1), Cell(i).Content);
            Assert.Equal(question[i] == '0', Cell(i).IsEnabled);
            if (question[i] != '0') Assert.Equal(Colors.Black, Colour(i));
        }
        // each drawn line joins the centres of two neighbouring cells of one region
        var regions = DataTests.Groups(question).Skip(10).ToList();
        int Region(int cell) => regions.FindIndex(r => r.Contains(cell));
        // Maps a line end back to its cell, taking ends at centres 27.5 inside each cell: (292.5,
        // 157.5) gives row 1, column 1, cell 6.
        int At(double x, double y) => (int)((y - 92.5) / 65) * 5 + (int)((x - 227.5) / 65);
        var lines = p.Names().Values.OfType<Line>().Where(l => l.Visibility == Visibility.Visible && (l.X1 != l.X2 || l.Y1 != l.Y2)).ToList();
        // 20 is 4 joins for each of the 5 regions of 5 cells; zero-length lines are left out.
        Assert.Equal(20, lines.Count);
        Assert.All(lines, l => Assert.Equal(Region(At(l.X1, l.Y1)), Region(At(l.X2, l.Y2))));
        Assert.Equal("00:00:00", Timer());
    }

    [Fact]
    public void ClockCountsEachSecondOfAGame()
    {
        p.Do("wait 3");
        Assert.Equal("00:00:00", Timer());
        Play();
        // 61.5 seconds shows as 00:01:01: the half second is not shown.
        p.Do("wait 61.5");
        Assert.Equal("00:01:01", Timer());
    }

    [Fact]
    public void ACellTakesTheNumberChosenInTheSelector()
    {
        Play();
        int a = Empty()[0], b = Empty()[1];
        Enter(b, '2');
        p.Do("click Button" + (a + 1));
        Assert.True(Open("numsel"));
        // The selector opens 32 up and left of the cell's canvas position.
        Assert.Equal((double)Cell(a).GetValue(Canvas.LeftProperty) - 32, El<Popup>("numsel").HorizontalOffset);
        Assert.Equal((double)Cell(a).GetValue(Canvas.TopProperty) - 32, El<Popup>("numsel").VerticalOffset);
        p.Do("enter num3");
        Assert.Equal("3mo.png", Image("num3"));
        p.Do("leave num3");
        Assert.Equal("3.png", Image("num3"));
        p.Do("click num3");
        Assert.False(Open("numsel"));
        Assert.Equal("3", Cell(a).Content);
        Assert.Equal(Colors.Blue, Colour(a));
        p.Do("click Button" + (b + 1));
        // Clicking a filled cell empties it, and moving onto another cell then closes the
        // selector.
        Assert.Equal("", Cell(b).Content);
        p.Do("enter Button" + (a + 1));
        Assert.False(Open("numsel"));
    }

    [Fact]
    public void TheRightLastNumberSolvesThePuzzleAndAWrongOneDoesNot()
    {
        Play();
        var answer = Puzzle()[1];
        var empty = Empty();
        int last = empty[^1];
        foreach (var i in empty) Enter(i, i == last ? Wrong(answer[i]) : answer[i]);
        // With one wrong digit the grid is full but unsolved, so a second passes with no popup.
        p.Do("wait 1");
        Assert.False(Open("gameover"));
        Enter(last, answer[last]);
        p.Do("wait 0.05");
        Assert.False(Open("gameover"));
        p.Do("wait 0.05");
        Assert.True(Open("gameover"));
        var time = Timer();
        p.Do("wait 3");
        Assert.Equal(time, Timer());
    }

    [Fact]
    public void CheckTurnsWrongAndEmptyCellsRed()
    {
        Play();
        var answer = Puzzle()[1];
        // empty is the third enabled cell, left without a digit; given is the first disabled one.
        int right = Empty()[0], wrong = Empty()[1], empty = Empty()[2], given = Enumerable.Range(0, 25).First(i => !Cell(i).IsEnabled);
        Enter(right, answer[right]);
        Enter(wrong, Wrong(answer[wrong]));
        p.Do("click gcheck");
        Assert.Equal(Colors.Blue, Colour(right));
        Assert.Equal(Colors.Red, Colour(wrong));
        Assert.Equal(Colors.Red, Colour(empty));
        Assert.Equal(Colors.Black, Colour(given));
    }

    [Fact]
    public void SolutionFillsEveryCellThatIsNotGiven()
    {
        Play();
        var answer = Puzzle()[1];
        p.Do("click gsolution");
        Assert.Equal(answer, Grid());
        Assert.All(Empty(), i => Assert.Equal(Colors.Blue, Colour(i)));
    }

    [Fact]
    public void UndoStepsBackOverChangesSkippingEqualStatesToTheStart()
    {
        Play();
        var start = Grid();
        int a = Empty()[0], b = Empty()[1];
        Enter(a, '1');
        var one = Grid();
        p.Do("click gsolution");
        p.Do("click gundo");
        Assert.Equal(one, Grid());
        p.Do("click Button" + (b + 1));   // opened and left: the saved state equals the grid
        p.Do("enter Button" + (a + 1));
        // The selector opened on b and closed without a choice saves a state equal to the one
        // before, which undo skips, landing on the start.
        p.Do("click gundo");
        Assert.Equal(start, Grid());
        // At the start there is nothing older, so undo leaves the grid as it is.
        p.Do("click gundo");
        Assert.Equal(start, Grid());
    }

    [Fact]
    public void UndoKeepsTheLast100States()
    {
        Play();
        int a = Empty()[0];
        // Entry k puts digit 1 + k mod 5, so entry 21 (k = 20) puts 1; 150 undos exceed the 100
        // states kept.
        for (int k = 0; k < 120; k++) Enter(a, (char)('1' + k % 5));
        for (int k = 0; k < 150; k++) p.Do("click gundo");
        Assert.Equal("1", Cell(a).Content);   // the grid after 21 entries: the 20 before it are dropped
    }

    [Fact]
    public void NewGameStartsAnotherPuzzleClockAndHistory()
    {
        Play();
        Enter(Empty()[0], '1');
        p.Do("wait 5");
        p.Do("click gnew");
        Assert.Equal("00:00:00", Timer());
        var fresh = Grid();
        // Question is found from the givens now shown, so this checks the grid holds givens only.
        Assert.Equal(Question(), fresh);
        p.Do("click gundo");
        Assert.Equal(fresh, Grid());
        p.Do("wait 1");
        Assert.Equal("00:00:01", Timer());
    }

    [Fact]
    public void PauseAndHelpStopTheClockUntilPlay()
    {
        Play();
        Enter(Empty()[0], '4');
        var grid = Grid();
        foreach (var stop in new[] { "gpause", "helpbtn" })
        {
            p.Do("wait 2");
            var time = Timer();
            p.Do("click " + stop);
            Assert.True(Open("ginst"));
            p.Do("wait 5");
            Assert.Equal(time, Timer());
            p.Do("click gamestart");
            Assert.False(Open("ginst"));
            Assert.Equal(grid, Grid());
        }
        p.Do("wait 1");
        // 5 = 2 + 2 + 1 seconds played; the 10 seconds spent in ginst don't count.
        Assert.Equal("00:00:05", Timer());
    }

    [Fact]
    public void MuteSwitchesImageAndSoundAndEveryClickPlaysTheSound()
    {
        var sound = El<MediaElement>("mmove");
        p.Do("click mutebtn");
        Assert.Equal("mute.png", Image("mutebtn"));
        Assert.True(sound.IsMuted);
        p.Do("click mutebtn");
        Assert.Equal("unmute.png", Image("mutebtn"));
        Assert.False(sound.IsMuted);
        Play();
        foreach (var click in new[] { "gcheck", "Button" + (Empty()[0] + 1), "helpbtn", "mutebtn" })
        {
            // Setting Position to 1 second before each click shows that the click sets it back to
            // zero.
            sound.Position = TimeSpan.FromSeconds(1);
            p.Do("click " + click);
            Assert.Equal(TimeSpan.Zero, sound.Position);
        }
    }

    [Fact]
    public void SolvedPopupPlaysAgainOrGoesHome()
    {
        Play();
        Solve();
        p.Do("click gagain");
        Assert.False(Open("gameover"));
        Assert.Equal(Question(), Grid());
        Assert.Equal("00:00:00", Timer());
        Solve();
        p.Do("click ghome");
        Assert.False(Open("gameover"));
        Assert.True(Open("startpage"));
        Play();
        Assert.Equal(Question(), Grid());
    }

    [Fact]
    public void HoverGrowsMenuTextsPopupTextsAndButtons()
    {
        // gnew grows by 2 and Startgame by 5 while hovered, from 16 and 24.
        foreach (var (name, size, by) in new[] { ("gnew", 16, 2), ("Startgame", 24, 5) })
        {
            p.Do("enter " + name);
            Assert.Equal(size + by, El<TextBlock>(name).FontSize);
            p.Do("leave " + name);
            Assert.Equal(size, El<TextBlock>(name).FontSize);
        }
        p.Do("enter helpbtn");
        Assert.Equal((45.0, 45.0), (El<Rectangle>("helpbtn").Width, El<Rectangle>("helpbtn").Height));
        p.Do("leave helpbtn");
        Assert.Equal((40.0, 40.0), (El<Rectangle>("helpbtn").Width, El<Rectangle>("helpbtn").Height));
    }

    [Fact]
    public void AnErrorInAHandlerIsReportedToThePageAndTheGameGoesOn()
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Console output is process-wide, so it is put back in finally even if Do throws.
        Console.SetOut(output);
        // Pressing gsolution before Play makes the app fail; the report reaches the page through
        // HtmlPage.Window.Eval, which this host prints as a script line.
        try { p.Do("click gsolution"); }
        finally { Console.SetOut(console); }
        Assert.StartsWith("script: throw new Error(\"Unhandled Error in Silverlight 2 Application Object reference not set", output.ToString());
        // Do would have thrown had the app left the error unhandled, so reaching Play shows the
        // game carries on.
        Play();
        Assert.Equal(Question(), Grid());
    }
}

/*
 * Runs a 5 by 5 number puzzle on a grid of 25 buttons, with puzzles read from the data5i.txt
 * resource. Each puzzle record gives the fixed digits plus the row and column of every cell in
 * five five-cell blocks, which drawlines outlines by joining cell centres with pooled Line shapes.
 * Clicking a cell records an undo snapshot, clears it and opens a digit popup; picking a digit
 * starts a short timer whose tick compares the whole grid to the answer and ends the game on a
 * full match. Popups for the start page, instructions and game over are opened and closed by the
 * click handlers, while the clock timer shows the elapsed time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using System.Windows.Resources;

namespace syrilia
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Sound state for the mute button: 0 means sound on and the unmute image shown, 1 means
        /// muted.
        /// </summary>
        int mflag;
        /// <summary>
        /// Loop counters are shared fields, so a method looping on one of them must not call
        /// another that loops on the same one; fetch_blocks calls drawlines inside its i loop only
        /// because drawlines loops on k.
        /// </summary>
        int i,j,k;
        int cur_puzzle,nof_puzzles;
        /// <summary>
        /// cnt, ccell and lcnt carry state between fetch_blocks and drawlines: cells visited in the
        /// current block, the cell being walked from, and the next free Line in the pool.
        /// </summary>
        int nof_blocks, nof_cells, nrow, ncol, cnt, tlines, ccell, lcnt, btop, bleft, eflag, undo_cnt;
        int fflag;
        ImageBrush img;
        DispatcherTimer ptime;
        DispatcherTimer clk;
        System.Random rnd;
        String que,ans;
        StreamResourceInfo sri;
        StreamReader sr;
        /// <summary>
        /// One grid snapshot per row, indexed by undo_cnt; row 0 is never written and rows 1 to 100
        /// hold snapshots.
        /// </summary>
        String[,] undo_puzzle; 
        TimeSpan curtime;
        String[] eque, eans;
        /// <summary>
        /// For block b and cell c, blockx and blocky hold the 1-based row and column, and blockf
        /// marks cells already reached by drawlines.
        /// </summary>
        int[,] blockx, blocky, blockf;
        /// <summary>
        /// Parent of each cell on the drawlines walk, used to step back when a cell has no
        /// unvisited neighbour.
        /// </summary>
        int[] pcell;
        Line[] lines;
        Button[] but;
        /// <summary>
        /// status is true when at least one cell differs from the answer.
        /// </summary>
        bool chk_undo, status;
        /// <summary>
        /// The grid button last clicked, which receives the digit picked in the popup.
        /// </summary>
        Button tmp_but;
        public Page()
        {
            // Required to initialize variables
            InitializeComponent();
            
            gmark.Visibility = Visibility.Collapsed;
            fflag = 0;
            // One-shot timer: a digit pick starts it and its tick stops it again, so each pick
            // runs one silent check 100 ms later.
            ptime = new DispatcherTimer();
            ptime.Interval = TimeSpan.FromMilliseconds(100);
            ptime.Tick += new EventHandler(ptime_Tick);
            
            clk = new DispatcherTimer();
            clk.Interval = TimeSpan.FromSeconds(1);
            clk.Tick += new EventHandler(clk_Tick);
            
            mflag = 0;
            nrow = 5;
            ncol = 5;
            // fetch_puzzle loads entries 1 to 38 and rnd.Next(1, 39) picks in that same range, so
            // both depend on this count.
            nof_puzzles = 39;
            rnd = new System.Random();
            nof_blocks = 5;
            nof_cells = 5;
            blockf = new int[nof_blocks, nof_cells];
            blockx = new int[nof_blocks, nof_cells];
            blocky = new int[nof_blocks, nof_cells];
            pcell = new int[nof_cells];
            // Each block needs four lines to join its five cells, so 20 of these pooled lines are
            // used per puzzle.
            tlines = 200;
            lines = new Line[tlines];
            for (i = 0; i < tlines; i++)
            {
                lines[i] = new Line();
                lines[i].Fill = new SolidColorBrush(Colors.Black);
                lines[i].Stroke = new SolidColorBrush(Colors.Black);
                lines[i].StrokeThickness = 4;
                // The line objects are created once and reused each game; cleardata hides them and
                // drawlines positions and shows them.
                LayoutRoot.Children.Add(lines[i]);
            }
            but = new Button[nrow * ncol];
            btop = 65;
            bleft = 200;
            cnt = 0;
            for (i = 0; i < nrow; i++)
            {
                for (j = 0; j < ncol; j++)
                {
                    but[cnt]=new Button();
                    but[cnt].Width=55;
                    but[cnt].Height=55;
                    but[cnt].Style=(Style)Application.Current.Resources["buttonstyle"];
                    but[cnt].FontSize = 25;
                    but[cnt].FontWeight = FontWeights.Bold;
                    // Buttons are 55 wide on a 65 pitch, so there is a 10-pixel gap; the cell in
                    // row 2, column 3 sits at left 330 and top 195.
                    but[cnt].SetValue(Canvas.LeftProperty, (double)(j * 65 + bleft));
                    but[cnt].SetValue(Canvas.TopProperty, (double)(i * 65 + btop)); 
                    LayoutRoot.Children.Add(but[cnt]);
                    but[cnt].MouseEnter += new MouseEventHandler(Page_MouseEnter);
                    but[cnt].Click += new RoutedEventHandler(Page_Click);
                    but[cnt].Cursor = System.Windows.Input.Cursors.Hand;
                    cnt++;
                }
            }
            fetch_puzzle();
            // Created after fetch_puzzle, before any game calls save_undo.
            undo_puzzle = new String[101, nrow * ncol];
            startpage.IsOpen = true;
        }

        void ptime_Tick(object sender, EventArgs e)
        {
            ptime.Stop();
            // Mode 1 checks without turning wrong cells red.
            check_puzzle(1);
            if (status==false)
            {
                clk.Stop();
                gameover.IsOpen = true;
            }
        }

        void clk_Tick(object sender, EventArgs e)
        {
            curtime = curtime.Add(new TimeSpan(0, 0, 1));
            gtimer.Text = string.Format("{0:00}:{1:00}:{2:00}", curtime.Hours, curtime.Minutes, curtime.Seconds);
        }
        void Page_Click(object sender, RoutedEventArgs e)
        {
            playsound();
            // The snapshot is taken before the cell is cleared, so undo can bring back its
            // previous digit.
            save_undo();
            // Moves the popup 32 pixels up and left of the clicked button's corner.
            numsel.HorizontalOffset = (double)((sender as Button).GetValue(Canvas.LeftProperty))-32;
            numsel.VerticalOffset = (double)((sender as Button).GetValue(Canvas.TopProperty))-32;
            numsel.IsOpen = true;
            tmp_but = sender as Button;
            (sender as Button).Content="";
            (sender as Button).Foreground=new SolidColorBrush(Colors.Blue);
        }
        void Page_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering over any grid button closes an open digit popup.
            numsel.IsOpen = false;
        }
        void save_undo()
        {
            // When full, snapshots 2 onward shift down one row and the oldest is dropped; with
            // undo_cnt at 100, rows shift, the count drops to 99, and the new snapshot is written
            // to row 100.
            if (undo_cnt >= undo_puzzle.GetLength(0) - 1)
            {
                for (int u = 1; u < undo_cnt; u++)
                    for (int v = 0; v < nrow * ncol; v++)
                        undo_puzzle[u, v] = undo_puzzle[u + 1, v];
                undo_cnt--;
            }
            undo_cnt++;
            chk_undo = false;
            for (i = 0; i < nrow * ncol; i++)
            {
                undo_puzzle[undo_cnt, i] = "";
                // Only editable cells are recorded; fixed cells store an empty string.
                if (but[i].IsEnabled == true)
                {
                    undo_puzzle[undo_cnt, i] = (string)but[i].Content;
                }
            }
        }
        void del_undo()
        {
            chk_undo = true;
            // Row 1 is the floor set by newgame and is never restored, so undo stops there.
            if (undo_cnt > 1)
            {
                chk_undo = false;
                for (i = 0; i < nrow * ncol; i++)
                {
                    if (but[i].IsEnabled == true)
                    {
                        // Notes whether restoring this snapshot changes anything on the board.
                        if (undo_puzzle[undo_cnt, i] != (string)but[i].Content)
                            chk_undo = true;
                        but[i].Content = undo_puzzle[undo_cnt, i];
                        but[i].Foreground = new SolidColorBrush(Colors.Blue);
                    }
                }
                undo_cnt--;
            }
            // A snapshot identical to the board is skipped by undoing again, so one press changes
            // the board when any earlier state differs; the recursion ends because undo_cnt falls
            // each time and stops at 1.
            if (chk_undo == false)
                del_undo();
        }
        void fetch_puzzle()
        {
            eque = new String[100];
            eans = new String[100];
            sri = Application.GetResourceStream(new Uri("data5i.txt", UriKind.RelativeOrAbsolute));
            sr = new System.IO.StreamReader(sri.Stream);            
            // Each puzzle takes two lines, question then answer, stored from index 1.
            for (i = 1; i <= nof_puzzles-1; i++)
            {
                eque[i] = sr.ReadLine();
                eans[i] = sr.ReadLine();
            }
            sr.Close();
        }
        void cleardata()
        {
            lcnt = 0;
            for(i=0;i<tlines;i++)
                lines[i].Visibility=Visibility.Collapsed;
            for (i = 0; i < nrow*ncol; i++)
                but[i].IsEnabled = true;
        }
        void fetch_blocks()
        {
            // Starts at 24 and is increased before each read, so the digit pairs begin at index
            // 25, right after the 25 grid digits; the last pair sits at 73 and 74.
            cnt = (nrow*ncol-1);
            for (i = 0; i < nof_blocks; i++)
            {
                for (j = 0; j < nof_cells; j++)
                {
                    blockf[i, j] = 0;
                    cnt++;
                    blockx[i, j] =Convert.ToInt32(eque[cur_puzzle].Substring(cnt, 1));
                    cnt++;
                    blocky[i, j] = Convert.ToInt32(eque[cur_puzzle].Substring(cnt, 1));
                }
            }
            cleardata();
            for (i = 0; i < nof_blocks; i++)
            {
                blockf[i, 0]=1;
                ccell = 0;
                pcell[0] = 0;
                // cnt counts visited cells, one for the start cell 0.
                cnt = 1;
                drawlines(i);                
            }            
        }

        int getindex(int cblock,int no)
        {
            int ret;
            // Turns a 1-based row and column into a button index; row 2, column 3 gives 1*5+2 = 7.
            ret = ((blockx[cblock, no] - 1) * ncol + (blocky[cblock, no] - 1));
            return ret;
        }

        void drawlines(int cblock)
        {
            bool found;
            eflag = 0;
            while(true)
            {
                eflag=eflag+1;
                // Caps the walk at 1000 steps so the loop always ends.
                if(eflag==1000)
                {
                    break;
                }
                found = false;
                for(k=0;k<nof_cells;k++)
                {
                    // Neighbour means within one row and one column, diagonals included, and not
                    // yet visited.
                    if(Math.Abs(blockx[cblock, ccell] - blockx[cblock, k])<=1 && Math.Abs(blocky[cblock, ccell] - blocky[cblock, k])<=1 && blockf[cblock, k]==0)
                    {
                        found = true;
                        break;
                    }
                }
                if(found)
                {
                    // 27.5 is half the 55-pixel button size, so each line joins the centres of two
                    // cells.
                    lines[lcnt].X1 = (double)but[getindex(cblock, ccell)].GetValue(Canvas.LeftProperty) + 27.5;
                    lines[lcnt].X2 = (double)but[getindex(cblock, k)].GetValue(Canvas.LeftProperty) + 27.5;
                    lines[lcnt].Y1 = (double)but[getindex(cblock, ccell)].GetValue(Canvas.TopProperty) + 27.5;
                    lines[lcnt].Y2 = (double)but[getindex(cblock, k)].GetValue(Canvas.TopProperty) + 27.5;
                    lines[lcnt].Visibility = Visibility.Visible;
                    lcnt++;
                    cnt++;
                    // After the fourth line all five cells are joined, so the walk ends for this
                    // block.
                    if(cnt==nof_cells)
                    {
                        break;
                    }                        
                    blockf[cblock, k] = 1;
                    pcell[k] = ccell;
                    ccell = k;
                    continue;
                }
                // No unvisited neighbour here, so step back to the cell this one was reached from.
                ccell = pcell[ccell];
            }
            k = 0;
        }
        void newgame()
        {
            undo_cnt = 0;
            // Starts the history with one snapshot at row 1, which del_undo treats as the floor.
            save_undo();
            cur_puzzle = rnd.Next(1, nof_puzzles);
            // The first 25 characters are the grid, with 0 for an empty cell.
            que = eque[cur_puzzle].Substring(0, nrow * ncol);
            ans = eans[cur_puzzle];
            // Runs before the fixed cells are set because its cleardata call re-enables every
            // button.
            fetch_blocks();
            for (i = 0; i < nrow * ncol; i++)
            {
                if (que.Substring(i, 1) == "0")
                    but[i].Content = "";
                else
                {
                    but[i].Content = que.Substring(i, 1);
                    but[i].IsEnabled = false;
                    but[i].Foreground = new SolidColorBrush(Colors.Black);
                }
            }
            curtime = new TimeSpan(0, 0, 0);
            gtimer.Text = string.Format("{0:00}:{1:00}:{2:00}", curtime.Hours, curtime.Minutes, curtime.Seconds);
            clk.Start();
        }
        private void gagain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 5;
            gameover.IsOpen = false;
            newgame();
        }

        private void ghome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 5;
            gameover.IsOpen = false;
            startpage.IsOpen = true;
            // Makes the next gamestart click begin a new puzzle instead of just resuming the
            // clock.
            fflag = 0;
        }

        private void ghome_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize + 5;
        }

        private void ghome_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 5;
        }

        private void greset_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Height = (sender as Rectangle).Height + 5;
            (sender as Rectangle).Width = (sender as Rectangle).Width + 5;
        }
        private void greset_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Height = (sender as Rectangle).Height - 5;
            (sender as Rectangle).Width = (sender as Rectangle).Width - 5;
        }
        private void helpbtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            // The clock stays stopped while the instructions are open; gamestart restarts it.
            clk.Stop();
            ginst.IsOpen = true;
        }

        private void mutebtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            if (mflag == 0)
            {
                mflag = 1;
                img = new ImageBrush();
                img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("mute.png", UriKind.Relative));
                mutebtn.Fill = img;
                mmove.IsMuted = true;
            }
            else
            {
                mflag = 0;
                img = new ImageBrush();
                img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("unmute.png", UriKind.Relative));
                mutebtn.Fill = img;
                mmove.IsMuted = false;
            }
        }

        private void gamestart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 5;
            ginst.IsOpen = false;
            clk.Start();
            // First entry from the start page: newgame resets and restarts the clock, so the stop
            // here only lasts until then.
            if (fflag == 0)
            {
                clk.Stop();
                fflag = 1;
                mmove.IsMuted = false;
                newgame();
            }
        }

        private void Startgame_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 5;
            startpage.IsOpen = false;
            ginst.IsOpen = true;
        }

        private void gnew_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize + 2;
        }

        private void gnew_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).FontSize = (sender as TextBlock).FontSize - 2;
        }
        private void gnew_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            
            newgame();
        }
        private void gmark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            if (gmark.Text == "SHOW MARK")
            {
                gmark.Text = "HIDE MARK";
            }
            else 
            {
                gmark.Text = "SHOW MARK";
            }            
        }
        private void gsolution_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            // Taken first so undo can hide the revealed solution.
            save_undo();
            for (i = 0; i < nrow * ncol; i++)
            {
                if (que.Substring(i, 1) == "0")
                {
                    but[i].Content = ans.Substring(i, 1);
                    but[i].Foreground = new SolidColorBrush(Colors.Blue);
                }
            }
        }
        private void gcheck_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            check_puzzle(0);
        }
        private void gundo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            del_undo();
        }
        private void gpause_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            playsound();
            clk.Stop();
            ginst.IsOpen = true;
        }
        void check_puzzle(Int16 f)
        {
            status = false;
            for (i = 0; i < nrow * ncol; i++)
            {
                // Compares all 25 cells, fixed ones included, with the answer string.
                if ((string)but[i].Content != ans.Substring(i, 1))
                {
                    // Mode 0 comes from the check button and marks each wrong cell red.
                    if (f == 0)
                        but[i].Foreground = new SolidColorBrush(Colors.Red);
                    status = true;
                }
            }
        }
        void number_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restores the plain digit image before the popup closes.
            number_MouseLeave(sender,e);
            numsel.IsOpen = false;
            // The character at index 3 of the rectangle's name is the digit placed in the cell.
            tmp_but.Content = (sender as Rectangle).Name.Substring(3, 1);
            ptime.Start();
        }

        void number_MouseEnter(object sender, MouseEventArgs e)
        {
            img = new ImageBrush();
            // The hover image is the digit followed by mo.png; number_MouseLeave loads the plain
            // digit image.
            img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri((sender as Rectangle).Name.Substring(3, 1) + "mo.png", UriKind.Relative));
            (sender as Rectangle).Fill = img;
        }

        void number_MouseLeave(object sender, MouseEventArgs e)
        {
            img = new ImageBrush();
            img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri((sender as Rectangle).Name.Substring(3, 1) + ".png", UriKind.Relative));
            (sender as Rectangle).Fill = img;
        }
        void playsound()
        {
            // Rewinding first makes every click replay the sound from the start, even if it is
            // still playing.
            mmove.Position = TimeSpan.FromTicks(0);
            mmove.Play();
        }
    }
}

/*
 * Drives a real main window through its handlers and job methods, calling them directly or by
 * reflection, and checks what they write to the output and status boxes and to the window's
 * tables. Each test gets a fresh window loaded through its Load handler and a temporary folder for
 * input files; Dispose removes both. Jobs run on the window's thread t are waited for by pumping a
 * message loop until t ends. The parameter dialog is answered by a timer that ticks while it is
 * open. Web tests start a local Python script and route requests to it through the default proxy.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

//The jobs share one display and the proxy setting, so the tests run one at a time...
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeneFinder2.Tests
{
	public class FrmMainTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test has its own window whose state
		/// starts from the Load handler.
		/// </summary>
		private frmMain form = new frmMain();
		/// <summary>
		/// The random name under the temp path keeps each test's input files apart, and Dispose
		/// deletes the folder recursively.
		/// </summary>
		private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		/// <summary>
		/// Name of the dialog button that answerDialog clicks, either "btnOK" or "btnCancel",
		/// matching the Name set in frmParameters.
		/// </summary>
		private string dialogAnswer;
		/// <summary>
		/// Passed to Application.Run so that stopWhenJobEnds can end that loop with ExitThread
		/// without closing the window.
		/// </summary>
		private ApplicationContext messageLoop = new ApplicationContext();
		private DateTime deadline;

		//A loaded main window, as the program starts it...
		public FrmMainTests()
		{
			Directory.CreateDirectory(this.folder);
			// Runs the private Load handler by reflection with a null sender, so defaults such as
			// minORFLength 100 are in place before any test starts.
			this.call("frmMain_Load", null, EventArgs.Empty);
		}

		public void Dispose()
		{
			this.form.Dispose();
			Directory.Delete(this.folder, true);
		}

		/// <summary>
		/// Finds a method by name among public and private instance methods and invokes it on the
		/// window; an exception thrown inside arrives wrapped in a TargetInvocationException.
		/// </summary>
		private object call(string method, params object[] args)
		{
			return typeof(frmMain).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(this.form, args);
		}

		private Control control(string name)
		{
			// Reads a private control field by name, so tests can reach boxes the window does not
			// expose.
			return (Control)typeof(frmMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this.form);
		}

		private string output
		{
			get { return this.control("txtOutput").Text; }
		}

		private string status
		{
			get { return this.control("txtStatus").Text; }
		}

		private string write(string name, string text)
		{
			string path = Path.Combine(this.folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		//Run the window's message loop, as the program does, until the job on t ends...
		private void waitForJob()
		{
			this.deadline = DateTime.Now.AddSeconds(60);
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 20;
			timer.Tick += new EventHandler(this.stopWhenJobEnds);
			timer.Start();
			// Blocks the test thread in a message loop so that any call the job marshals onto this
			// thread is served; without pumping, such a worker would wait and t would never end.
			Application.Run(this.messageLoop);
			timer.Dispose();
			// If the deadline, and not the end of the job, stopped the loop, the test fails here.
			Assert.False(this.form.t.IsAlive, "job still running");
		}

		private void stopWhenJobEnds(object sender, EventArgs e)
		{
			// Checked every 20 ms, so the loop ends shortly after the job finishes or the 60
			// seconds pass.
			if (!this.form.t.IsAlive || DateTime.Now > this.deadline)
			{
				this.messageLoop.ExitThread();
			}
		}

		//Answers the open Set Parameters dialog from its own message loop...
		private void answerDialog(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms)
			{
				// Ticks that come before the dialog appears find nothing and return, so a later
				// tick tries again.
				if (f is frmParameters && f.Visible)
				{
					((System.Windows.Forms.Timer)sender).Stop();
					// The boxes are found by parameter key, because frmParameters names each box
					// after its key.
					f.Controls["minORFLength"].Text = "150";
					f.Controls["meanExonScore"].Text = "0.5";
					((Button)f.Controls[this.dialogAnswer]).PerformClick();
					return;
				}
			}
		}

		private void setParameters(string answer)
		{
			this.dialogAnswer = answer;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += new EventHandler(this.answerDialog);
			timer.Start();
			// The timer is started before the click, so its ticks are already pending when the
			// dialog opens.
			this.call("btnSetParameters_Click", null, EventArgs.Empty);
			timer.Dispose();
		}

		[Fact]
		public void SetParameters_OkAppliesValuesWithTheirTypes_CancelKeepsTheOldTable()
		{
			Hashtable before = this.form.parameters;
			this.setParameters("btnCancel");
			// Cancel must keep the very same table object, not an equal copy.
			Assert.Same(before, this.form.parameters);
			Assert.Equal(100, this.form.parameters["minORFLength"]);

			this.setParameters("btnOK");
			// minORFLength comes back as an int and meanExonScore as a double, following their old
			// types; downloadChromosome was not typed in and keeps 22.
			Assert.Equal(150, this.form.parameters["minORFLength"]);
			Assert.Equal(0.5, this.form.parameters["meanExonScore"]);
			Assert.Equal(22, this.form.parameters["downloadChromosome"]);
		}

		[Fact]
		public void LoadGenes_ListsEachLine_WithOutputShownAsItGoes()
		{
			((CheckBox)this.control("chkSuppressOutput")).Checked = false;
			// With output not suppressed, each line is echoed, and the expected text uses \r\n
			// endings.
			this.form.loadGenes(this.write("genes.txt", "11\tAAA1\n12\tBBB2\n"));
			Assert.Equal("11\tAAA1\r\n12\tBBB2\r\n", this.output);
			// Genes are keyed by the first column as a string.
			Assert.Equal("BBB2", this.form.genes["12"]);
			Assert.EndsWith("Done.\r\n", this.status);
		}

		[Fact]
		public void TrainPositives_CountsWindowsOfEveryRecord()
		{
			// Windows of length 2 stay within a record after its lines are joined: ACDA gives AC,
			// CD, DA and AC+D gives AC, CD, so there are 5 windows with AC twice.
			this.form.trainPositives(this.write("p.fas", ">a\nACDA\n>b\nAC\nD\n"), 2);
			Assert.StartsWith("5\t2\r\n", this.output);
			Assert.Equal(2.0 / 5, this.form.positiveFrequencies["AC"]);
			// The minimum entry is the lowest frequency, DA's 1/5, and the reported amino-acid
			// count matches the 5 windows, not the 7 letters.
			Assert.Equal(1.0 / 5, this.form.positiveFrequencies["minimum"]);
			Assert.EndsWith("Done: 2 sequences, 5 amino acids.\r\n", this.status);
		}

		[Fact]
		public void LoadPositives_TakesPeptideLengthFromHeaderAndRecomputesMinimum()
		{
			// The header "10\t3" sets peptideLength to 3, and the minimum is taken as the smallest
			// listed frequency, 0.4.
			this.form.loadPositives(this.write("p.txt", "10\t3\nACD\t0.6\nCDE\t0.4\n"));
			Assert.Equal(3, this.form.parameters["peptideLength"]);
			Assert.Equal(0.4, this.form.positiveFrequencies["minimum"]);
			Assert.Equal("10\t3\r\nACD\t0.6\r\nCDE\t0.4\r\n", this.output);
			Assert.EndsWith("Done.\r\n", this.status);
		}

		[Fact]
		public void TrainNegatives_LastRecordCountsAllSixFramesLikeTheOthers()
		{
			// ATGGCCAAA in three frames gives MAK, WP and GQ, and its reverse strand TTTGGCCAT
			// gives FGH, LA and WP: eight dipeptides, so MA is 1/8 and WP 2/8.
			this.form.trainNegatives(this.write("n1.fas", ">a\nATGGCCAAA\n"), 2);
			Assert.EndsWith("Done: 1 sequences, 8 nucleotides.\r\n", this.status);
			Hashtable alone = this.form.negativeFrequencies;

			// ACG yields at most one amino acid per frame, so it adds no dipeptide; the count
			// stays 8 and every frequency must match the run with one record.
			this.form.trainNegatives(this.write("n2.fas", ">a\nATGGCCAAA\n>b\nACG\n"), 2);
			Assert.EndsWith("Done: 2 sequences, 8 nucleotides.\r\n", this.status);
			Assert.Equal(alone.Count, this.form.negativeFrequencies.Count);
			foreach (DictionaryEntry entry in alone)
			{
				Assert.Equal(entry.Value, this.form.negativeFrequencies[entry.Key]);
			}
			Assert.Equal(1.0 / 8, alone["MA"]);
			//The opposite strand of ATGGCC reads GGCCAT...
			Assert.Equal(1.0 / 8, alone["GH"]);
		}

		[Fact]
		public void LoadNegatives_ReadsFrequenciesAndMinimum()
		{
			this.form.loadNegatives(this.write("n.txt", "4\t2\nAC\t0.75\nCD\t0.25\n"));
			Assert.Equal(0.75, this.form.negativeFrequencies["AC"]);
			Assert.Equal(0.25, this.form.negativeFrequencies["minimum"]);
			Assert.Equal("4\t2\r\nAC\t0.75\r\nCD\t0.25\r\n", this.output);
			Assert.EndsWith("Done.\r\n", this.status);
		}

		[Fact]
		public void ComputeLogLikelihoods_FromItsButtonOnAWorkerThread_ReachesDone()
		{
			//Every dipeptide occurs, so the table's size gives peptide length 2...
			string aminos = "ACDEFGHIKLMNPQRSTVWY", protein = "", negatives = "41\t2\nXX\t0.05\n";
			foreach (char a in aminos)
			{
				foreach (char b in aminos)
				{
					protein += a.ToString() + b;
					if (a == 'A' || a == 'C')
					{
						// Only pairs starting with A or C get negative values: AC gets 0.9 and the
						// other 39 get 0.001. With XX that makes 41 rows, as the header says, and
						// XX never occurs in the positives.
						negatives += a.ToString() + b + (b == 'C' && a == 'A' ? "\t0.9\n" : "\t0.001\n");
					}
				}
			}
			// Showing the window and pumping messages creates its handles, which InvokeRequired
			// needs before a call from the worker thread can be recognised and handed over.
			this.form.Show();
			Application.DoEvents();
			Thread.Sleep(500);
			Application.DoEvents();
			this.form.trainPositives(this.write("p.fas", ">all\n" + protein + "A\n"), 2);
			this.form.loadNegatives(this.write("n.txt", negatives));
			//Both boxes scroll while the job writes line by line...
			for (int i = 0; i < 30; i++)
			{
				this.form.updateStatus("");
			}
			((CheckBox)this.control("chkSuppressOutput")).Checked = false;
			// The handler starts the job on t, so waitForJob pumps messages until it ends.
			this.call("btnComputeLogLk_Click", null, EventArgs.Empty);
			this.waitForJob();

			Assert.EndsWith("Computing Log-Likelihoods...\r\nDone.\r\n", this.status);
			Assert.StartsWith("2\r\n", this.output);
			Assert.Contains("\r\nAC\t", this.output);
			// XX has no positive frequency, so its score uses the positive minimum over its
			// negative value 0.05.
			double unseen = Math.Log((double)this.form.positiveFrequencies["minimum"] / 0.05);
			Assert.Equal(unseen, this.form.logLikelihoods["XX"]);
			double smallest = 100;
			foreach (DictionaryEntry entry in this.form.logLikelihoods)
			{
				if ((string)entry.Key != "minimum")
				{
					smallest = Math.Min(smallest, (double)entry.Value);
				}
			}
			// AC's large negative value of 0.9 makes it the lowest score, and the minimum entry
			// must equal that score.
			Assert.Equal(Math.Log((double)this.form.positiveFrequencies["AC"] / 0.9), smallest);
			Assert.Equal(smallest, this.form.logLikelihoods["minimum"]);
		}

		[Fact]
		public void LoadLogLikelihoods_SetsPeptideLengthFromFirstLine()
		{
			// The first line holds only the peptide length, 3, unlike the two-column headers of
			// the frequency files.
			this.form.loadLogLikelihoods(this.write("ll.txt", "3\nACD\t0.5\nCDE\t-0.25\n"));
			Assert.Equal(3, this.form.parameters["peptideLength"]);
			Assert.Equal(-0.25, this.form.logLikelihoods["CDE"]);
			Assert.Equal("3\r\nACD\t0.5\r\nCDE\t-0.25\r\n", this.output);
			Assert.EndsWith("Done.\r\n", this.status);
		}

		[Fact]
		public void CalculateScores_PeptideMissingFromLoadedTableScoresTheSmallestValue()
		{
			this.form.loadLogLikelihoods(this.write("ll.txt", "2\nAC\t0.5\nCD\t-0.25\nDE\t1.5\n"));
			this.form.calculateScores(this.write("s.fas", ">p1\nACDEW\n>p2\nACDE\n"), 2);
			//p1: 0.5-0.25+1.5-0.25 (EW) over 5; p2: 0.5-0.25+1.5 over 4...
			Assert.Equal(">p1\t5\t0.3\t High\r\n>p2\t4\t0.4375\t Very High\r\n", this.output);
			Assert.EndsWith("Done.\r\n", this.status);
		}

		[Fact]
		public void FindORFs_ReportsStartAfterTheStopCodonAndEndAtTheLastCodon_InEveryFrame()
		{
			//Frame 0: AAA, TGA stop at 3, GGG x5 at 6..18, TAA stop at 21...
			this.form.findORFs(this.write("orf.fas", ">s\nAAATGAGGGGGGGGGGGGGGGTAATTATCCTCGTGATCT\n"), 3);
			//...and the reverse complement, AGA TCA CGA GGA TAA..., begins afresh at offset 0.
			Assert.Equal(">ORF1 Length: 5 Strand: 0 Start: 6 End: 18\r\nGGGGG\r\n>ORF2 Length: 4 Strand: 1 Start: 0 End: 9\r\nRSRG\r\n", this.output);
			Assert.Contains("Done. ", this.status);
		}

		[Fact]
		public void Abort_FailsWithNoJob_AndStopsARunningJob()
		{
			this.form.Show();
			this.call("btnAbort_Click", null, EventArgs.Empty);
			// Before any job has run, the handler only reports failure.
			Assert.EndsWith("Thread Abort: Failed. (Most likely, thread was not running)\r\n", this.status);

			// Three million bases keep training busy long enough to abort it partway.
			string path = this.write("long.fas", ">long\n" + new string('A', 3000000) + "\n");
			// longJob supplies the no-argument method that ThreadStart needs. Assigning t lets the
			// abort handler and waitForJob find the job.
			this.form.t = new Thread(new ThreadStart(new longJob(this.form, path).run));
			this.form.t.Start();
			// Status writes from the worker need this thread to pump messages, so it pumps until
			// training reports that it has begun.
			while (!this.status.Contains("Training on negative data"))
			{
				Application.DoEvents();
			}
			this.call("btnAbort_Click", null, EventArgs.Empty);
			this.waitForJob();
			Assert.EndsWith("Thread Abort: Success.\r\n", this.status);
			// The aborted job never reaches its Done line.
			Assert.DoesNotContain("Done", this.status);
		}

		private class longJob
		{
			private frmMain form;
			private string path;

			public longJob(frmMain form, string path)
			{
				this.form = form;
				this.path = path;
			}

			public void run()
			{
				this.form.trainNegatives(this.path, 2);
			}
		}

		[Fact]
		public void ClearStatusAndClearOutput_EmptyTheirBoxes()
		{
			this.form.loadGenes(this.write("genes.txt", "11\tAAA1\n"));
			this.call("btnClearStatus_Click", null, EventArgs.Empty);
			// Clearing the status leaves the output as it was; the other button empties the
			// output.
			Assert.Equal("", this.status);
			Assert.NotEqual("", this.output);
			this.call("btnClearOutput_Click", null, EventArgs.Empty);
			Assert.Equal("", this.output);
		}

		//Starts the NCBI stand-in on a free port and points web requests at it...
		private Process startStandIn()
		{
			// Port 0 lets the system pick a free port, and the listener is stopped at once so the
			// script can bind that port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up parent folders from the test binaries until stubs/ncbi.py is found.
			while (!File.Exists(Path.Combine(folder, "stubs/ncbi.py")))
			{
				folder = Path.GetDirectoryName(folder.TrimEnd('/'));
			}
			ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(folder, "stubs/ncbi.py") + "\" " + port);
			start.UseShellExecute = false;
			Process standIn = Process.Start(start);
			// Up to 100 attempts, 100 ms apart, give the script about ten seconds to start
			// accepting connections; if none succeeds, the test goes on anyway.
			for (int i = 0; i < 100; i++)
			{
				try
				{
					new TcpClient("127.0.0.1", port).Close();
					break;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			// Making the script the default proxy sends the window's web requests to it.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
			return standIn;
		}

		private void stopStandIn(Process standIn)
		{
			// The proxy is reset first so later requests go direct; then the script is killed and
			// awaited.
			WebRequest.DefaultWebProxy = null;
			standIn.Kill();
			standIn.WaitForExit();
		}

		[Fact]
		public void GetGenes_ListsProteinCodingGenesOfTaxonAndChromosomeInRange()
		{
			Process standIn = this.startStandIn();
			try
			{
				// Called directly, so the download runs on the test thread.
				this.form.getGenes();
			}
			finally
			{
				this.stopStandIn(standIn);
			}
			//GFB2 stands at two places in the range...
			Assert.Equal("900001\tGFA1\r\n900002\tGFB2\r\n900002\tGFB2\r\n900004\tGFD4\r\n900005\tGFE5\r\n", this.output);
			Assert.EndsWith("Finished Outputting Data.\r\n", this.status);
		}

		[Fact]
		public void GetExons_NeedsGenesFirst_ThenCutsEachProteinByItsExons()
		{
			// Without a prior getGenes, the method reports failure at once.
			this.form.getExons();
			Assert.EndsWith("Sequence retrieval failed!  Run \"Get Genes\" first!\r\n", this.status);

			Process standIn = this.startStandIn();
			try
			{
				this.form.getGenes();
				this.form.getExons();
			}
			finally
			{
				this.stopStandIn(standIn);
			}
			Assert.Contains(">900001|GFA1 Exon 1\r\nMMFPCDVENWCTHCDQQDIDVQCWEIWCWW\r\n>900001|GFA1 Exon 2\r\nPCICVFLQFVEWLVGEWWHN\r\n>900001|GFA1 Exon 3\r\nEVDWCYHSVQM\r\n\r\n", this.output);
			Assert.Contains("  No Sequence: GFD4 (900004)\r\n", this.status);
			// Five listed lines with 900002 twice make four distinct genes, which matches 3
			// downloaded plus 1 without a sequence.
			Assert.EndsWith("Finished downloading 3 protein sequences\r\nTimed Out: 0 No sequence: 1\r\n", this.status);
		}
	}
}

/*
 * A Windows Forms tool that walks a numbered pipeline for rating amino-acid sequences as likely
 * exons. Gene IDs are downloaded from NCBI or loaded, their protein sequences are fetched and cut
 * into exon pieces, and oligopeptide shares are counted from amino-acid data (positives) and from
 * nucleotide data translated in six frames (negatives). The two sets of shares become
 * log-likelihood ratios, which score FASTA amino-acid sequences such as the ORFs that step (6)
 * finds. The step buttons from (1) on, and their load buttons, each start a worker thread that
 * reads and replaces the form's shared Hashtable fields, so later steps depend on earlier ones
 * having filled them. Each frequency and log-likelihood table also carries a "minimum" entry, used
 * as a fallback for peptides it lacks, and the output text uses the tab-separated layouts that the
 * load buttons read back.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net;
using System.IO;

namespace GeneFinder2
{
	/// <summary>
	/// The form also holds the pipeline's state: worker threads started by its buttons read and
	/// replace its public Hashtable fields directly, so each step sees whatever the last step left
	/// there.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		//Delegate for updating status from a separate thread...
		public delegate void updateStatusDelegate(string message);

		//Constructor
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		#region "Forms Stuff"

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnGetGenes;
		private System.Windows.Forms.Button btnGetSequences;
		/// <summary>
		/// Worker methods assign and append this box's Text directly from their own threads.
		/// </summary>
		private GeneFinder2.InvokeTextBox txtOutput;
		private System.Windows.Forms.TextBox txtStatus;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnSaveOutput;
		private System.Windows.Forms.Button btnAbort;
		private System.Windows.Forms.Button btnTrainPositives;
		private System.Windows.Forms.Button btnTrainNegatives;
		private System.Windows.Forms.Button btnComputeLogLk;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnLoadGenes;
		private System.Windows.Forms.Button btnLoadPositives;
		private System.Windows.Forms.Button btnLoadNegatives;
		private System.Windows.Forms.Button btnLoadLogLk;
		private System.Windows.Forms.Button btnClearStatus;
		private System.Windows.Forms.Button btnClearOutput;
		private System.Windows.Forms.Button btnFindORFs;
		private System.Windows.Forms.Button btnCalculateScores;
		private System.Windows.Forms.Button btnSetParameters;
		/// <summary>
		/// When checked, workers collect their output in one string and assign it once at the end
		/// instead of appending line by line; each append raises TextChanged, which also scrolls
		/// the box.
		/// </summary>
		private System.Windows.Forms.CheckBox chkSuppressOutput;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Windows Forms and its common dialogs need the main thread in a single-threaded
		/// apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the form closes; frmMain_Load sets the parameters and
			// the codon table before any button can be clicked.
			Application.Run(new frmMain());
		}

		/// <summary>
		/// Standard dispose pattern: the components container is released only on an explicit
		/// Dispose, not from a finalizer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: the step buttons (0) to (7) sit in the left column with their
		/// load-from-file buttons beside them, and the status and output boxes sit to the right.
		/// Each Click is wired to its handler here, and the suppress-output box starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnGetGenes = new System.Windows.Forms.Button();
			this.btnGetSequences = new System.Windows.Forms.Button();
			this.txtOutput = new GeneFinder2.InvokeTextBox();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnTrainPositives = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.btnSaveOutput = new System.Windows.Forms.Button();
			this.btnAbort = new System.Windows.Forms.Button();
			this.btnTrainNegatives = new System.Windows.Forms.Button();
			this.btnComputeLogLk = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.btnLoadGenes = new System.Windows.Forms.Button();
			this.btnLoadPositives = new System.Windows.Forms.Button();
			this.btnLoadNegatives = new System.Windows.Forms.Button();
			this.btnLoadLogLk = new System.Windows.Forms.Button();
			this.btnClearStatus = new System.Windows.Forms.Button();
			this.btnClearOutput = new System.Windows.Forms.Button();
			this.btnFindORFs = new System.Windows.Forms.Button();
			this.btnCalculateScores = new System.Windows.Forms.Button();
			this.btnSetParameters = new System.Windows.Forms.Button();
			this.chkSuppressOutput = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// btnGetGenes
			// 
			this.btnGetGenes.Location = new System.Drawing.Point(8, 88);
			this.btnGetGenes.Name = "btnGetGenes";
			this.btnGetGenes.Size = new System.Drawing.Size(160, 23);
			this.btnGetGenes.TabIndex = 3;
			this.btnGetGenes.Text = "(1) Download Gene IDs";
			this.btnGetGenes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnGetGenes.Click += new System.EventHandler(this.btnGetGenes_Click);
			// 
			// btnGetSequences
			// 
			this.btnGetSequences.Location = new System.Drawing.Point(8, 128);
			this.btnGetSequences.Name = "btnGetSequences";
			this.btnGetSequences.Size = new System.Drawing.Size(160, 23);
			this.btnGetSequences.TabIndex = 9;
			this.btnGetSequences.Text = "(2) Download Sequences";
			this.btnGetSequences.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnGetSequences.Click += new System.EventHandler(this.btnGetSequences_Click);
			// 
			// txtOutput
			// 
			this.txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)));
			this.txtOutput.Location = new System.Drawing.Point(576, 48);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOutput.Size = new System.Drawing.Size(376, 304);
			this.txtOutput.TabIndex = 45;
			this.txtOutput.Text = "";
			this.txtOutput.TextChanged += new System.EventHandler(this.txtOutput_TextChanged);
			// 
			// txtStatus
			// 
			this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)));
			this.txtStatus.Location = new System.Drawing.Point(296, 48);
			this.txtStatus.Multiline = true;
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtStatus.Size = new System.Drawing.Size(264, 304);
			this.txtStatus.TabIndex = 36;
			this.txtStatus.Text = "";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(576, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 22);
			this.label1.TabIndex = 4;
			this.label1.Text = "Output:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(296, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 22);
			this.label2.TabIndex = 5;
			this.label2.Text = "Status:";
			// 
			// btnTrainPositives
			// 
			this.btnTrainPositives.Location = new System.Drawing.Point(8, 168);
			this.btnTrainPositives.Name = "btnTrainPositives";
			this.btnTrainPositives.Size = new System.Drawing.Size(160, 23);
			this.btnTrainPositives.TabIndex = 12;
			this.btnTrainPositives.Text = "(3) Train on \"Positive\" Data";
			this.btnTrainPositives.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnTrainPositives.Click += new System.EventHandler(this.btnTrainPositives_Click);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "Text files (*.txt)|*.txt|FASTA Files (*.fas)|*.fas|All Files (*.*)|*.*";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Text files (*.txt)|*.txt|FASTA Files (*.fas)|*.fas|All Files (*.*)|*.*";
			// 
			// btnSaveOutput
			// 
			this.btnSaveOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSaveOutput.Location = new System.Drawing.Point(576, 360);
			this.btnSaveOutput.Name = "btnSaveOutput";
			this.btnSaveOutput.Size = new System.Drawing.Size(280, 23);
			this.btnSaveOutput.TabIndex = 48;
			this.btnSaveOutput.Text = "Save Output to File";
			this.btnSaveOutput.Click += new System.EventHandler(this.btnSaveOutput_Click);
			// 
			// btnAbort
			// 
			this.btnAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAbort.Location = new System.Drawing.Point(296, 360);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(168, 23);
			this.btnAbort.TabIndex = 39;
			this.btnAbort.Text = "Abort Current Operation";
			this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
			// 
			// btnTrainNegatives
			// 
			this.btnTrainNegatives.Location = new System.Drawing.Point(8, 208);
			this.btnTrainNegatives.Name = "btnTrainNegatives";
			this.btnTrainNegatives.Size = new System.Drawing.Size(160, 23);
			this.btnTrainNegatives.TabIndex = 18;
			this.btnTrainNegatives.Text = "(4) Train on \"Negative\" Data";
			this.btnTrainNegatives.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnTrainNegatives.Click += new System.EventHandler(this.btnTrainNegatives_Click);
			// 
			// btnComputeLogLk
			// 
			this.btnComputeLogLk.Location = new System.Drawing.Point(8, 248);
			this.btnComputeLogLk.Name = "btnComputeLogLk";
			this.btnComputeLogLk.Size = new System.Drawing.Size(160, 23);
			this.btnComputeLogLk.TabIndex = 24;
			this.btnComputeLogLk.Text = "(5) Compute Log-Likelihoods";
			this.btnComputeLogLk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnComputeLogLk.Click += new System.EventHandler(this.btnComputeLogLk_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(8, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(95, 22);
			this.label3.TabIndex = 11;
			this.label3.Text = "Commands:";
			// 
			// btnLoadGenes
			// 
			this.btnLoadGenes.Location = new System.Drawing.Point(176, 88);
			this.btnLoadGenes.Name = "btnLoadGenes";
			this.btnLoadGenes.Size = new System.Drawing.Size(104, 23);
			this.btnLoadGenes.TabIndex = 6;
			this.btnLoadGenes.Text = "or Load from File";
			this.btnLoadGenes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLoadGenes.Click += new System.EventHandler(this.btnLoadGenes_Click);
			// 
			// btnLoadPositives
			// 
			this.btnLoadPositives.Location = new System.Drawing.Point(176, 168);
			this.btnLoadPositives.Name = "btnLoadPositives";
			this.btnLoadPositives.Size = new System.Drawing.Size(104, 23);
			this.btnLoadPositives.TabIndex = 15;
			this.btnLoadPositives.Text = "or Load from File";
			this.btnLoadPositives.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLoadPositives.Click += new System.EventHandler(this.btnLoadPositives_Click);
			// 
			// btnLoadNegatives
			// 
			this.btnLoadNegatives.Location = new System.Drawing.Point(176, 208);
			this.btnLoadNegatives.Name = "btnLoadNegatives";
			this.btnLoadNegatives.Size = new System.Drawing.Size(104, 23);
			this.btnLoadNegatives.TabIndex = 21;
			this.btnLoadNegatives.Text = "or Load from File";
			this.btnLoadNegatives.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLoadNegatives.Click += new System.EventHandler(this.btnLoadNegatives_Click);
			// 
			// btnLoadLogLk
			// 
			this.btnLoadLogLk.Location = new System.Drawing.Point(176, 248);
			this.btnLoadLogLk.Name = "btnLoadLogLk";
			this.btnLoadLogLk.Size = new System.Drawing.Size(104, 23);
			this.btnLoadLogLk.TabIndex = 27;
			this.btnLoadLogLk.Text = "or Load from File";
			this.btnLoadLogLk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnLoadLogLk.Click += new System.EventHandler(this.btnLoadLogLk_Click);
			// 
			// btnClearStatus
			// 
			this.btnClearStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClearStatus.Location = new System.Drawing.Point(472, 360);
			this.btnClearStatus.Name = "btnClearStatus";
			this.btnClearStatus.Size = new System.Drawing.Size(88, 23);
			this.btnClearStatus.TabIndex = 42;
			this.btnClearStatus.Text = "Clear Status";
			this.btnClearStatus.Click += new System.EventHandler(this.btnClearStatus_Click);
			// 
			// btnClearOutput
			// 
			this.btnClearOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClearOutput.Location = new System.Drawing.Point(864, 360);
			this.btnClearOutput.Name = "btnClearOutput";
			this.btnClearOutput.Size = new System.Drawing.Size(88, 23);
			this.btnClearOutput.TabIndex = 51;
			this.btnClearOutput.Text = "Clear Output";
			this.btnClearOutput.Click += new System.EventHandler(this.btnClearOutput_Click);
			// 
			// btnFindORFs
			// 
			this.btnFindORFs.Location = new System.Drawing.Point(8, 288);
			this.btnFindORFs.Name = "btnFindORFs";
			this.btnFindORFs.Size = new System.Drawing.Size(160, 23);
			this.btnFindORFs.TabIndex = 30;
			this.btnFindORFs.Text = "(6) Find ORFs";
			this.btnFindORFs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnFindORFs.Click += new System.EventHandler(this.btnFindORFs_Click);
			// 
			// btnCalculateScores
			// 
			this.btnCalculateScores.Location = new System.Drawing.Point(8, 328);
			this.btnCalculateScores.Name = "btnCalculateScores";
			this.btnCalculateScores.Size = new System.Drawing.Size(160, 23);
			this.btnCalculateScores.TabIndex = 33;
			this.btnCalculateScores.Text = "(7) Calculate Scores";
			this.btnCalculateScores.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnCalculateScores.Click += new System.EventHandler(this.btnCalculateScores_Click);
			// 
			// btnSetParameters
			// 
			this.btnSetParameters.Location = new System.Drawing.Point(8, 48);
			this.btnSetParameters.Name = "btnSetParameters";
			this.btnSetParameters.Size = new System.Drawing.Size(160, 23);
			this.btnSetParameters.TabIndex = 0;
			this.btnSetParameters.Text = "(0) Set Parameters";
			this.btnSetParameters.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSetParameters.Click += new System.EventHandler(this.btnSetParameters_Click);
			// 
			// chkSuppressOutput
			// 
			this.chkSuppressOutput.Checked = true;
			this.chkSuppressOutput.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSuppressOutput.Location = new System.Drawing.Point(656, 16);
			this.chkSuppressOutput.Name = "chkSuppressOutput";
			this.chkSuppressOutput.Size = new System.Drawing.Size(296, 24);
			this.chkSuppressOutput.TabIndex = 52;
			this.chkSuppressOutput.Text = "Suppress output until end (greatly increases speed)";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(968, 398);
			this.Controls.Add(this.chkSuppressOutput);
			this.Controls.Add(this.btnSetParameters);
			this.Controls.Add(this.btnCalculateScores);
			this.Controls.Add(this.btnFindORFs);
			this.Controls.Add(this.btnClearOutput);
			this.Controls.Add(this.btnClearStatus);
			this.Controls.Add(this.btnLoadLogLk);
			this.Controls.Add(this.btnLoadNegatives);
			this.Controls.Add(this.btnLoadPositives);
			this.Controls.Add(this.btnLoadGenes);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnComputeLogLk);
			this.Controls.Add(this.btnTrainNegatives);
			this.Controls.Add(this.btnAbort);
			this.Controls.Add(this.btnSaveOutput);
			this.Controls.Add(this.btnTrainPositives);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtStatus);
			this.Controls.Add(this.txtOutput);
			this.Controls.Add(this.btnGetSequences);
			this.Controls.Add(this.btnGetGenes);
			this.Name = "frmMain";
			this.Text = "GeneFinder";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}
		#endregion
		//Program variables...

		//Parameters
		public Hashtable parameters;

		//Hashtable calculations for exon finder...
		public Hashtable positiveFrequencies = new Hashtable();
		/// <summary>
		/// Like positiveFrequencies, maps a peptide string to its share of all counted peptides (a
		/// double), plus a "minimum" key holding the smallest share; trainNegatives and
		/// loadNegatives replace the whole table.
		/// </summary>
		public Hashtable negativeFrequencies = new Hashtable();
		/// <summary>
		/// Maps a peptide to Ln(positive share / negative share) and "minimum" to the smallest
		/// value; calculateScores falls back to that minimum for peptides the table lacks.
		/// </summary>
		public Hashtable logLikelihoods = new Hashtable();
		/// <summary>
		/// Maps a codon of three uppercase DNA letters to its one-letter amino acid; filled by
		/// generateCodonHashtable during form load.
		/// </summary>
		public Hashtable codons;

		//Hashtable for genes...
		public Hashtable genes;

		//Thread for threading
		public Thread t;

		//This code controls form load events!
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			//Set default parameters
			parameters = new Hashtable(20);
			// Parameter values are boxed ints or doubles, and the workers unbox them with matching
			// casts ((int) for peptideLength and minORFLength, (double) for the two exon score
			// values), so any replacement value must keep its type.
			parameters["peptideLength"]=2;
			// The four download values are used only to build the map query URL in getGenes.
			parameters["downloadChromosome"]=22;
			parameters["downloadStart"]=1;
			parameters["downloadEnd"]=49534710; //Length of Human Chromosome
			parameters["downloadTaxon"]=9606; //Human's Taxon ID
			parameters["minORFLength"]=100;
			// This mean and the standard deviation below turn a length-normalised score into a z
			// value in calculateScores.
			parameters["meanExonScore"]=0.1435;
			parameters["standardDeviationExonScore"]=0.1755;

			// translateSequence looks codons up in this table, so it must be built before any
			// training or ORF step runs.
			generateCodonHashtable();

			//Create tooltips...
			ToolTip t = new ToolTip();
			// Tooltips stay up for 10 seconds, appear after 0.8 seconds and show even while the
			// form is inactive.
			t.AutoPopDelay = 10000;
			t.InitialDelay = 800;
			t.ReshowDelay = 400;
			t.ShowAlways = true;
	
			//Set tooltips to buttons

			t.SetToolTip(btnSetParameters, "Set parameters for GeneFinder.  If you change this, it is highly\n " +
				"recommended that you run all of the steps again to make sure\n " +
				"all inputs used are compatible.");
			
			t.SetToolTip(btnGetGenes, "Downloads from NCBI a list of genes that have associated protein sequences,\n" +
				" given the organism's taxonID, chromosome number, and start and end location.");
			
			t.SetToolTip(btnLoadGenes, "Load a list of genes IDs from a file.\n  " +
				"Each line of the file should be in the following format:\n " +
				"\"<GeneUID><TabCharacter><GeneAccession>\".");
			
			t.SetToolTip(btnGetSequences, "Takes the list of genes from step (1)\n above and downloads their AMINO ACID sequences from NCBI");
			
			t.SetToolTip(btnTrainPositives, "Opens a file of AMINO ACID sequences in FASTA format, and computes frequency\n " +
				"of oligopeptides of a given length (configured under \"Set Parameters\").");
			
			t.SetToolTip(btnLoadPositives, "Loads a file with frequency information that will count as \"positives data\".\n  " +
				"The first line of the file should be formatted:\n " +
				"\"<NumberOfPeptidesInTrainingData><TabCharacter><OligopeptideLength>\".\n  " +
				"All subsequent lines should be formatted:\n " +
				"\"<OligopeptideSequence><TabCharacter><FrequencyAsADoubleVariable>\".");
			
			t.SetToolTip(btnTrainNegatives, "Opens a file of NUCLEOTIDE sequences in FASTA format, and computes frequency\n" +
				" of oligopeptides of a given length (configured under \"Set Parameters\") by\n " +
				"attempting to translate all six reading frames into amino acids.");
			
			t.SetToolTip(btnLoadNegatives, "Loads a file with frequency information that will count as \"negatives data\".\n  " +
				"The first line of the file should be formatted:\n " +
				"\"<NumberOfPeptidesInTrainingData><TabCharacter><OligopeptideLength>\".\n  " +
				"All subsequent lines should be formatted:\n " +
				"\"<OligopeptideSequence><TabCharacter><FrequencyAsADoubleVariable>\".");
			
			t.SetToolTip(btnComputeLogLk, "Computes the log-likelihood values for each oligopeptide sequence based on the\n" +
				" \"positives\" and \"negatives\" data above.\n" +
				" The formula used is Ln(positive frequency / negative frequency).");
			
			t.SetToolTip(btnLoadLogLk, "Loads a file with log-likelihood values.\n " +
				"The first line of the file should contain the oligopeptide length.\n " +
				"Each subsequent line should be formatted:\n " +
				"\"<OligopeptideSequence><TabCharacter><LogLikelihoodValue>\".");
			
			t.SetToolTip(btnFindORFs, "Find ORFs from a NUCLEOTIDE sequence file in FASTA format.\n " +
				"Will only compute ORFs on the FIRST sequence in this file\n " +
				"and will only take the first 250000 nucleotides.\n " +
				"ORFs found do not all start with ATG since we want to find all exons.");
			
			t.SetToolTip(btnCalculateScores, "Computes the score for each AMINO ACID sequence in a FASTA formatted file.\n " +
				"Scores are normalized by sequence length.");
			
			t.SetToolTip(btnAbort, "Aborts any threads that are currently running.\n" +
				"  Returns a failure notice if no threads are currently running.");
			
			t.SetToolTip(btnClearStatus, "Clears the \"Status\" textbox.");
			t.SetToolTip(btnSaveOutput, "Saves the text in the \"Output\" textbox into a file");
			t.SetToolTip(btnClearOutput, "Clears the \"Output\" textbox.");
		}

		//This code is to execute when btnSetParameters is clicked!
		private void btnSetParameters_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the current parameter table; after the modal dialog closes, its
			// table replaces the form's only when its applyChanges flag is set.
			frmParameters fp = new frmParameters(this.parameters);
			fp.ShowDialog();
			if (fp.applyChanges)
			{
				this.parameters=fp.parameters;
			}
			fp.Dispose();
		}

		//This code is to execute when btnGetGenes is clicked!
		private void btnGetGenes_Click(object sender, System.EventArgs e)
		{
			// Network steps run on a plain worker thread so the window keeps responding; t holds
			// only the latest thread, which is the one Abort acts on.
			t = new Thread(new ThreadStart(getGenes));
			t.Start();
		}

		private void btnLoadGenes_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(loadGenesWrapper));
			// The STA apartment is set because this worker shows OpenFileDialog, and the common
			// file dialogs need a single-threaded apartment.
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		/// <summary>
		/// Runs on the worker thread: the file picker is shown there, then loading runs on the same
		/// thread; a cancelled dialog or an empty name does nothing.
		/// </summary>
		public void loadGenesWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.loadGenes(this.openFileDialog1.FileName);
			}
		}

		//This code is to execute when btnGetSequences is clicked!
		private void btnGetSequences_Click(object sender, System.EventArgs e)
		{
			// getExons walks the genes table, so step (1) or its load button must have run first.
			t = new Thread(new ThreadStart(getExons));
			t.Start();
		}

		//This code is to execute when btnTrainPositives is clicked!
		private void btnTrainPositives_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(trainPositivesWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		/// <summary>
		/// The peptide length is read from parameters only after a file is chosen, so it is the
		/// value current at that moment.
		/// </summary>
		public void trainPositivesWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.trainPositives(this.openFileDialog1.FileName, (int)this.parameters["peptideLength"]);
			}
		}

		private void btnLoadPositives_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(loadPositivesWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		/// <summary>
		/// Loading a positives file also overwrites the peptideLength parameter with the length in
		/// its header.
		/// </summary>
		public void loadPositivesWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.loadPositives(this.openFileDialog1.FileName);
			}
		}

		//This code is to execute when btnTrainNegatives is clicked!
		private void btnTrainNegatives_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(trainNegativesWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		/// <summary>
		/// The same peptideLength as positive training must be used, or the two tables hold
		/// peptides of different lengths.
		/// </summary>
		public void trainNegativesWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.trainNegatives(this.openFileDialog1.FileName, (int)this.parameters["peptideLength"]);
			}
		}
		private void btnLoadNegatives_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(loadNegativesWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		public void loadNegativesWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.loadNegatives(this.openFileDialog1.FileName);
			}
		}

		//This code is to execute when btnComputeLogLk is clicked!
		private void btnComputeLogLk_Click(object sender, System.EventArgs e)
		{
			// computeLogLikelihoods reads both frequency tables, so steps (3) and (4), or their
			// loads, must have run.
			t = new Thread(new ThreadStart(computeLogLikelihoods));
			t.Start();
		}

		private void btnLoadLogLk_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(loadLogLkWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}
		/// <summary>
		/// Loading also sets peptideLength from the file's first line, which calculateScores then
		/// uses.
		/// </summary>
		public void loadLogLkWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.loadLogLikelihoods(this.openFileDialog1.FileName);
			}
		}

		//This code is to execute when btnFindORFs is clicked!
		private void btnFindORFs_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(findORFsWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();

		}
		/// <summary>
		/// minORFLength counts amino acids, and an ORF is written only when it is longer than this
		/// value.
		/// </summary>
		public void findORFsWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.findORFs(this.openFileDialog1.FileName, (int)this.parameters["minORFLength"]);
			}
		}

		//This code is to execute when btnCalculateScores is clicked!
		private void btnCalculateScores_Click(object sender, System.EventArgs e)
		{
			t = new Thread(new ThreadStart(calculateScoresWrapper));
			t.SetApartmentState(ApartmentState.STA);
			t.Start();

		}
		/// <summary>
		/// Scoring uses the current peptideLength, which must match the length of the keys in
		/// logLikelihoods for lookups to hit.
		/// </summary>
		public void calculateScoresWrapper()
		{
			if (openFileDialog1.ShowDialog() ==DialogResult.OK && openFileDialog1.FileName!="")
			{
				this.calculateScores(openFileDialog1.FileName, (int)this.parameters["peptideLength"]);
			}
		}

		//Abort Thread...
		private void btnAbort_Click(object sender, System.EventArgs e)
		{
			try
			{
				// t is null until a step has been started, so Abort throws and the catch reports
				// failure; only the most recently started thread can be aborted.
				t.Abort();
				updateStatus("Thread Abort: Success.");
			}
			catch (Exception)
			{
				updateStatus("Thread Abort: Failed. (Most likely, thread was not running)");
			}
		}

		//Save Output Text File...
		private void btnSaveOutput_Click(object sender, System.EventArgs e)
		{
			// The output box is written as-is; the filter chosen in the dialog does not change the
			// content.
			if (saveFileDialog1.ShowDialog() == DialogResult.OK && saveFileDialog1.FileName != "")
			{
				StreamWriter w = new StreamWriter(saveFileDialog1.FileName);
				w.Write(txtOutput.Text);
				w.Close();
			}
		}

		//this code makes the text scroll when output changes
		private void txtOutput_TextChanged(object sender, System.EventArgs e)
		{
			// Moving the caret to the end and scrolling keeps the newest output visible after
			// every change.
			txtOutput.SelectionStart=txtOutput.Text.Length;
			txtOutput.ScrollToCaret();
		}

		//Clear Status...
		private void btnClearStatus_Click(object sender, System.EventArgs e)
		{
			txtStatus.Text="";
		}

		//Clear Output...
		private void btnClearOutput_Click(object sender, System.EventArgs e)
		{
			txtOutput.Text="";
		}

		//Update Status Textbox...
		public void updateStatus(string message)
		{
			//Hand over to the window's thread when called from a worker thread...
			if (this.InvokeRequired)
			{
				// Invoke waits until the window thread has run the update, so status lines appear
				// in the order they were sent.
				this.Invoke(new updateStatusDelegate(this.updateStatus), new object[] {message});
				return;
			}
			//Update Status...
			txtStatus.Text += message + "\r\n";
			// The same caret-to-end scroll as the output box keeps the latest status line visible.
			txtStatus.SelectionStart=txtStatus.Text.Length;
			txtStatus.ScrollToCaret();
		}

		//Generate Codon Lookup Table....
		public void generateCodonHashtable()
		{
			//Create Hashtable of all codon translations...
			codons = new Hashtable(64);

			//A
			codons.Add("TTT", "F");
			// The table holds 61 codons; TAA, TAG and TGA are absent, so translateSequence returns
			// an empty string for any stretch containing one of them, which findORFs treats as a
			// break and the negative trainer skips.
			codons.Add("TTC", "F");

			//B
			codons.Add("TTA", "L");
			codons.Add("TTG", "L");
			codons.Add("CTT", "L");
			codons.Add("CTC", "L");
			codons.Add("CTA", "L");
			codons.Add("CTG", "L");

			//C
			codons.Add("ATT", "I");
			codons.Add("ATC", "I");
			codons.Add("ATA", "I");
			// ATG is the only entry for M, and TGG below is the only entry for W.
			codons.Add("ATG", "M");

			//D
			codons.Add("GTT", "V");
			codons.Add("GTC", "V");
			codons.Add("GTA", "V");
			codons.Add("GTG", "V");

			//E
			codons.Add("TCT", "S");
			codons.Add("TCC", "S");
			codons.Add("TCA", "S");
			codons.Add("TCG", "S");

			//F
			codons.Add("CCT", "P");
			codons.Add("CCC", "P");
			codons.Add("CCA", "P");
			codons.Add("CCG", "P");

			//G
			codons.Add("ACT", "T");
			codons.Add("ACC", "T");
			codons.Add("ACA", "T");
			codons.Add("ACG", "T");

			//H
			codons.Add("GCT", "A");
			codons.Add("GCC", "A");
			codons.Add("GCA", "A");
			codons.Add("GCG", "A");

			//I
			codons.Add("TAT", "Y");
			codons.Add("TAC", "Y");

			//J
			codons.Add("CAT", "H");
			codons.Add("CAC", "H");

			//K
			codons.Add("CAA", "Q");
			codons.Add("CAG", "Q");

			//L
			codons.Add("AAT", "N");
			codons.Add("AAC", "N");

			//M
			codons.Add("AAA", "K");
			codons.Add("AAG", "K");

			//N
			codons.Add("GAT", "D");
			codons.Add("GAC", "D");

			//O
			codons.Add("GAA", "E");
			codons.Add("GAG", "E");

			//P
			codons.Add("TGT", "C");
			codons.Add("TGC", "C");
			codons.Add("TGG", "W");

			//Q
			codons.Add("CGT", "R");
			codons.Add("CGC", "R");
			codons.Add("CGA", "R");
			codons.Add("CGG", "R");

			//R
			codons.Add("AGT", "S");
			codons.Add("AGC", "S");
			codons.Add("AGA", "R");
			codons.Add("AGG", "R");

			//S
			codons.Add("GGT", "G");
			codons.Add("GGC", "G");
			codons.Add("GGA", "G");
			codons.Add("GGG", "G");
		}

		//Translate codons to aminos!
		public string translateSequence(string sequence)
		{
			//Ensure consistency, translate Uracil to Thymine.
			sequence=sequence.ToUpper().Replace('U','T');
			// Starts empty and is also the result for every rejected input.
			string translatedSequence="";
			// A length that is not a multiple of three, or is zero, yields the empty string; e.g.
			// "ATGGC" (5 letters) gives "".
			if ((sequence.Length%3)!=0 || sequence.Length/3<1)
			{
				//sequence length not a multiple of 3!
				translatedSequence="";
			}
			else
			{
				//Translate each codon, automatically return empty string
				//if one or more codons does not exist...
				for (int i=0; i<sequence.Length/3; i++)
				{
					// Any codon not in the table, such as a stop codon or one containing N, turns
					// the whole result into ""; e.g. "ATGTAA" gives "" rather than "M".
					if (this.codons.Contains(sequence.Substring(i*3,3)))
					{
						translatedSequence+=codons[sequence.Substring(i*3,3)];
					}
					else
					{
						translatedSequence="";
						break;
					}
				}
			}
			return translatedSequence;
		}

		//Complement each nucleotide in place, so a reversed strand reads as the opposite strand...
		public void complementSequence(char[] sequence)
		{
			int n;
			for (int i=0; i<sequence.Length; i++)
			{
				// The index into "ACGTUacgtu" picks the partner at the same index of "TGCAAtgcaa":
				// A and T swap, C and G swap, U becomes A, case is kept, and other characters such
				// as N stay unchanged.
				n="ACGTUacgtu".IndexOf(sequence[i]);
				if (n>-1)
				{
					sequence[i]="TGCAAtgcaa"[n];
				}
			}
		}

		//Stats for cumulative normal distribution curve...
		public double CumulativeNormalDistribution(double X)
		{
			// Approximates the standard normal probability of a value at or below X; e.g. X = 0
			// gives K = 1, the polynomial sums to about 1.2533, and Y comes out at 0.5.
			double L = 0;
			double K = 0;
			double Y = 0;
			L = System.Math.Abs(X);
			K = (1.0 / (1.0 + 0.2316419 * L));
			Y = 1.0 - 1.0/System.Math.Sqrt(2*Convert.ToDouble(System.Math.PI.ToString()))*System.Math.Exp(-L *L/2) *(0.31938153 * K - 0.356563782 * K * K + 1.781477937 * System.Math.Pow(K,3) - 1.821255978 * System.Math.Pow(K,4) + 1.330274429 * System.Math.Pow(K,5));
			// The approximation is computed for |X|, and symmetry gives the lower tail, so X = -1
			// returns 1 minus the value for X = 1.
			if (X < 0)
			{
				return 1.0 - Y;
			}
			return  Y;
		}

		//Find genes (using NCBI WEB QUERY through web pages)...
		public void getGenes()
		{
			//Give status update...
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			// Calling the delegate runs updateStatus, which passes the message to the window
			// thread.
			statusPacket("Querying NCBI...");

			WebRequest wrq;
			WebResponse wrs;
			StreamReader sr;
			// The query URL takes taxon, chromosome and range from parameters; the range sits in
			// brackets with %3A, an encoded colon, between start and end.
			wrq=WebRequest.Create("http://www.ncbi.nlm.nih.gov/mapview/maps.cgi?TAXID="+this.parameters["downloadTaxon"].ToString()+"&CHR="+this.parameters["downloadChromosome"].ToString()+"&MAPS=default["+
				this.parameters["downloadStart"].ToString()+"%3A"+this.parameters["downloadEnd"].ToString() +"]&CMD=TXT#1");
			wrq.Timeout=10000; //Timeout request after 10 seconds (lets not spam NCBI unnecessarily!)
			try
			{
				// GetResponse throws WebException on a timeout and on other request failures;
				// either way the method reports and returns before genes is touched.
				wrs=wrq.GetResponse();
			}
			catch (WebException)
			{
				statusPacket("Error: Request timed out after 10 seconds of inactivity.  Please try again.");
				return;
			}
			// The whole page is read into memory before matching.
			sr = new StreamReader(wrs.GetResponseStream());
			string source = sr.ReadToEnd();
			sr.Close();
			statusPacket("Finished Querying NCBI.");

			//This is the regexp used to extract genes (terrible...)
			Regex r = new Regex("<td ALIGN=\"right\">[\\d]{1,20}</td>" + //FPC Marker
				"<td ALIGN=\"right\">&nbsp;&nbsp;[\\d]{1,20}</td>" +	//Location
				"<td>&nbsp;&nbsp;" +									//Break
				"<a href=\"http://www.ncbi.nlm.nih.gov/entrez/query.fcgi\\?db=gene&cmd=retrieve&dopt=default&list_uids=([\\d]{1,20})\">" + //\\gene_uid
				"([^<]{1,30}?)</a></td>" +								//Gene Symbol
				".{1,600}?>pr<");										//Make sure protein-coding gene

			//Ok, we have saved the source, process the regular expression...
			MatchCollection mc=r.Matches(source);

			//And build the output...
			string output="";
			
			statusPacket("Finished Regular Expression Pattern Matching");
			// genes is replaced only after the page has been read and matched, so a failed query
			// leaves the previous gene list in place.
			genes=new Hashtable(2000); //Clear gene mappings

			//And output each gene...
			for (int i = 0; i < mc.Count; ++i)
			{
				// A gene UID that appears twice in the page keeps its last symbol. Group 1 is the
				// UID and group 2 is the symbol.
				genes[mc[i].Groups[1].ToString()]=mc[i].Groups[2].ToString();
				// Output rows use the UID<TAB>symbol layout that loadGenes reads, so saved output
				// is a reloadable gene file.
				output+=mc[i].Groups[1].ToString()+"\t"+mc[i].Groups[2].ToString()+"\r\n";
			}
			txtOutput.Text=output;
			statusPacket("Finished Outputting Data.");		
		}

		//Load genes from a file...
		public void loadGenes(string inputPath)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Loading gene IDs from file: "+inputPath);
			// Lines are read to the end of the file; there is no header line.
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string[] uidSymbol;
			// The old gene table and output are cleared before reading, so a file that fails
			// part-way leaves only the lines read so far.
			genes=new Hashtable(2000);
			txtOutput.Text="";
			string bigStrOfGenes="";
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				// Split at the first tab only, so a symbol may itself contain tabs; a line with no
				// tab has no second element, and indexing it throws.
				uidSymbol=textBuffer.Split("\t".ToCharArray(),2);
				// A repeated UID keeps the symbol from its last line.
				genes[uidSymbol[0]]=uidSymbol[1];
				if (chkSuppressOutput.Checked)
				{
					bigStrOfGenes+=uidSymbol[0]+"\t"+uidSymbol[1]+"\r\n";
				}
				else
				{
					txtOutput.Text+=uidSymbol[0]+"\t"+uidSymbol[1]+"\r\n";
				}
			}
			sr.Close();
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=bigStrOfGenes;
			}
			statusPacket("Done.");
		}

		//Download sequences of all proteins in "gene list" (using NCBI WEB QUERY through web pages)...
		public void getExons()
		{
			//Give status update...
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Getting Exon Sequences...");

			// Finds the first GenBank protein link on the gene-table page; group 1 is the val=
			// identifier passed to the sequence download below.
			Regex rSeqIDFinder=new Regex("<tr><td><a href=\"/entrez/viewer.fcgi\\?" +		//End Tags and such...
											"val=(.{1,20})&view=genbank\">.{1,20}</a> " +	//Match GeneBank ID
											"length: [\\d]{1,6} " +	//Sequence is in different format based on whether
											"aa, number of exons");	//Exon boundaries are known or not! (ex. nt complement;)
			// Matches each exon row of the gene table; group 1 is the exon length in bp, and
			// Singleline lets the dot patterns run across line breaks.
			Regex rExonSearcher=new Regex("<tr[^>]*?>" +								//Starting tags and such...
											"<td><a href=\"/entrez/viewer.fcgi[^\\n]{40,100}?</td>\\n" +		//Link 
											"<td>&nbsp;&nbsp;[\\d]{1,10}? bp</td>\\n" +	//Gene's times
											"<td></td>\\n" +							//Empty
											"<td><a href=\"/entrez/viewer.fcgi.{40,100}" +	//Empty
											"<td>&nbsp;&nbsp;([\\d]+) bp</td>" +		//The exon length we want (grouped)
											".{0,200}?</tr>",						//End Tags and such...
											
											RegexOptions.Singleline);

			WebRequest wrq;
			WebResponse wrs;
			StreamReader sr;

			string geneUID; //Gene's UID
			string geneSymbol; //Gene's Symbol

			//NCBI URL we are querying...
			//http://www.ncbi.nlm.nih.gov/entrez/query.fcgi?db=gene&cmd=retrieve&dopt=gene_table&list_uids=51182

			//Initialize parameters for the loop...
			IEnumerator geneUIDs;
			try
			{
				// genes is null until step (1) or its load has run; reading Keys then throws and
				// the method stops with a message.
				geneUIDs=genes.Keys.GetEnumerator();
			}
			catch (Exception)
			{
				updateStatus("Sequence retrieval failed!  Run \"Get Genes\" first!");
				return;
			}
			string sourceGeneTable="";
			string bigString="";
			string exons="";
			string proteinSequence="";

			IEnumerator exonIterator;

			// The three counters split genes into downloaded, timed out or failed request, and
			// page without a protein link.
			int exonNumber=0,exonLength,proteinOffset=0,failCounterTimedOut, failCounterNoExon, goodCounter;
			failCounterTimedOut=0;
			failCounterNoExon=0;
			goodCounter=0;
			
			while(geneUIDs.MoveNext())
			{
				geneUID=geneUIDs.Current.ToString();
				// The symbol is used only in FASTA headers and status lines.
				geneSymbol=genes[geneUID].ToString();

				//Try to download Gene Table...
				wrq=WebRequest.Create("http://www.ncbi.nlm.nih.gov/entrez/query.fcgi?db=gene&cmd=retrieve&dopt=gene_table&list_uids="+geneUID);
				// Each gene makes up to two requests, each with its own three-second timeout.
				wrq.Timeout=3000; //Timeout request after three seconds (lets not spam NCBI unnecessarily!)
				try
				{	wrs=wrq.GetResponse();	}
				catch (WebException)
				{
					failCounterTimedOut++;
					statusPacket("  Timed Out: "+geneSymbol+" ("+geneUID+")");
					continue;
				}
				sr = new StreamReader(wrs.GetResponseStream());
				sourceGeneTable = sr.ReadToEnd();
				sr.Close();


				//Check to ensure we have a protein sequence related to exons...
				Match m=rSeqIDFinder.Match(sourceGeneTable);
				// Exon rows are collected for every page but used only when m finds a protein
				// link.
				MatchCollection mc=rExonSearcher.Matches(sourceGeneTable);

				if (m.Success)
				{
					//Try to download Entrez sequence...
					wrq=WebRequest.Create("http://www.ncbi.nlm.nih.gov/entrez/viewer.fcgi?db=nucleotide&qty=1&c_start=1&dopt=fasta&send=Send&sendto=t&from=begin&to=end&list_uids="+m.Groups[1].ToString());
					wrq.Timeout=3000; //Timeout request after three seconds (lets not spam NCBI unnecessarily!)
					try
					{	wrs=wrq.GetResponse();	}
					catch (WebException)
					{
						failCounterTimedOut++;
						statusPacket("Timed Out: "+geneSymbol+" ("+geneUID+")");
						continue;
					}
					sr = new StreamReader(wrs.GetResponseStream());
					// Skips the FASTA header line; the rest is filtered down to the 20 amino-acid
					// letters, which also drops line breaks.
					sr.ReadLine();
					proteinSequence=Regex.Replace(sr.ReadToEnd(),"[^ACDEFGHIKLMNPQRSTVWY]","");
					sr.Close();

					//Loop through regex matches...
					exonIterator=mc.GetEnumerator();
					// Exon numbering and the cut position restart for each gene.
					exonNumber=0;
					proteinOffset=0;

					while(exonIterator.MoveNext())
					{
						//Counter
						exonNumber++;
						//Calculate aminos given nucleotide...
						exonLength=(int)System.Math.Round(float.Parse(((Match)exonIterator.Current).Groups[1].ToString())/3.0);
						// Converts bp to amino acids with rounding: 100 bp gives 33 and 50 bp
						// gives 17 (16.67 rounded). Pieces are cut one after another from
						// proteinOffset, so rounding can shift later boundaries by an amino acid.
						try
						{
							//Normal processing...
							exons=proteinSequence.Substring(proteinOffset,exonLength) + "\r\n";
							bigString+=">"+geneUID+"|"+geneSymbol+" Exon "+exonNumber+"\r\n";
							bigString+=exons;
							proteinOffset+=exonLength;
						}
						catch (Exception)
						{
							//Remaining Amino Acids...
							if (proteinOffset<proteinSequence.Length)
							{
								exons=proteinSequence.Substring(proteinOffset) + "\r\n";
								bigString+=">"+geneUID+"|"+geneSymbol+" Exon "+exonNumber+"\r\n";
								bigString+=exons;
								proteinOffset=proteinSequence.Length;
							}
							break;
						}


					}
					// A blank line separates genes; a gene with a sequence but no matched exon
					// rows adds only this line and still counts as processed.
					bigString+="\r\n";
					goodCounter++;
					statusPacket("  Processed: "+geneSymbol+" ("+geneUID+")");
				}
				else
				{
					failCounterNoExon++;
					statusPacket("  No Sequence: "+geneSymbol+" ("+geneUID+")");
				}
			}
			// The whole FASTA text, with headers >UID|symbol Exon n, is written once at the end
			// and can be saved for trainPositives.
			txtOutput.Text=bigString;
			statusPacket("Finished downloading "+goodCounter+" protein sequences");
			statusPacket("Timed Out: "+failCounterTimedOut+" No sequence: "+failCounterNoExon);
		}

		//Train the program on positive data...
		public void trainPositives(string inputPath, int peptideLength)
		{

			//Update status
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Training on positive data using peptide length: "+peptideLength+"...");

			//Instantiate arrays to hold strings and frequencies...
			Hashtable frequencies = new Hashtable(20^peptideLength);
			// positiveFrequencies is replaced before the file is read, so the old table is gone
			// even if reading fails.
			this.positiveFrequencies = new Hashtable(20^peptideLength);
			string textBuffer="";
			string sequence="";
			// Total count of peptide windows over all records, used as the divisor for every
			// share.
			long numberOfPeptides=0;
			int sequenceCounter=0;

			//Open the flie...
			StreamReader sr=new StreamReader(inputPath);

			//Loop through the file...
			while (sr.Peek()>-1)
			{
				//Get next line...
				textBuffer=sr.ReadLine();

				//If we reached the beginning of a new sequence...
				if (textBuffer.StartsWith(">"))
				{
					//If this is not the first sequence, then check it...
					if (sequence.Length>0)
					{
						//Strip out invalid sequences...
						sequence=Regex.Replace(sequence,"[^ACDEFGHIKLMNPQRSTVWY]","");
						//Read in all peptides...
						for (int i=0; i<=sequence.Length-peptideLength; i++)
						{
							// Each position from 0 to Length-peptideLength starts one window, so
							// "MKVL" with length 2 gives MK, KV and VL, three counts; a record
							// shorter than peptideLength adds nothing.
							if (frequencies.Contains(sequence.Substring(i,peptideLength)))
							{
								frequencies[sequence.Substring(i,peptideLength)]=((int)frequencies[sequence.Substring(i,peptideLength)]+1);
							}
							else
							{
								frequencies[sequence.Substring(i,peptideLength)]=1;
							}
							numberOfPeptides++;
						}
					}
					//Reset for new sequence;
					sequence="";
					// sequenceCounter counts header lines and a record is counted when the next
					// header flushes it; status shows at counts 1, 101, 201 and so on.
					sequenceCounter++;
					if (sequenceCounter%100==1)
					{
						statusPacket("  "+sequenceCounter+" sequences processed...");
					}
				}
				else
				{
					//This is part of a sequence, add it to the buffer...
					sequence+=textBuffer.Trim();
				}
			}
			//Be sure to process any final sequences!
			if (sequence.Length>0)
			{
				//Strip out invalid sequences...
				sequence=Regex.Replace(sequence,"[^ACDEFGHIKLMNPQRSTVWY]","");
				// The last record has no following header to flush it, so it is counted here with
				// the same window bound.
				for (int i=0; i<=sequence.Length-peptideLength; i++)
				{
					if (frequencies.Contains(sequence.Substring(i,peptideLength)))
					{
						frequencies[sequence.Substring(i,peptideLength)]=((int)frequencies[sequence.Substring(i,peptideLength)]+1);
					}
					else
					{
						frequencies[sequence.Substring(i,peptideLength)]=1;
					}
					numberOfPeptides++;
				}
			}
			//Close the file...
			sr.Close();
			statusPacket("Outputting results... (This could take a while for peptideLength>2).");
			//Build the output...
			string textToOutput="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				// The first line holds the total window count and the peptide length, the header
				// loadPositives expects.
				textToOutput+=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			else
			{
				txtOutput.Text=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}

			//Find the frequencies, and output them...
			IEnumerator peptides=frequencies.Keys.GetEnumerator();
			// 100 is above any share (shares are at most 1), so the first peptide sets the
			// minimum; with no peptides it stays 100.
			double minimumValue=100;
			while (peptides.MoveNext())
			{
				// Share = count / total windows; e.g. 30 occurrences of MK among 1,000 windows
				// gives 0.03, and all shares together sum to 1.
				this.positiveFrequencies[peptides.Current]=(double.Parse(frequencies[peptides.Current].ToString())/numberOfPeptides);

				//Set minimum Value...
				if ((double)positiveFrequencies[peptides.Current]<minimumValue)
				{
					minimumValue=(double)positiveFrequencies[peptides.Current];
				}

				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					textToOutput+=peptides.Current+"\t"+(double)positiveFrequencies[peptides.Current]+"\r\n";
				}
				else
				{
					txtOutput.Text+=peptides.Current+"\t"+(double)positiveFrequencies[peptides.Current]+"\r\n";
				}
			}
			// Added after the output loop, so the minimum is kept in memory but not written;
			// loading a file recomputes it from the lines.
			this.positiveFrequencies["minimum"]=minimumValue;
			
			//Add all text as necessary...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=textToOutput;
			}
			statusPacket("Done: "+sequenceCounter+" sequences, "+numberOfPeptides+" amino acids.");
		}

		//Load postive (correct) data from file...
		public void loadPositives(string inputPath)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Loading positive frequencies from file: "+inputPath);
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string[] seqFreq;

			textBuffer=sr.ReadLine();
			seqFreq=textBuffer.Split("\t".ToCharArray(),2);
			// The header's count is only echoed to the output; the shares are taken from the file
			// as they are.
			long numberOfPeptides=long.Parse(seqFreq[0]);
			int peptideLength=int.Parse(seqFreq[1]);
			// The file's peptide length overwrites the parameter, so later training and scoring
			// use the loaded length.
			this.parameters["peptideLength"]=peptideLength;

			positiveFrequencies=new Hashtable(20^peptideLength);
			string bigStrOfPeptides="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				bigStrOfPeptides+=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			else
			{
				txtOutput.Text=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			double minValue=100;
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				seqFreq=textBuffer.Split("\t".ToCharArray(),2);
				// A line with no tab throws here; a repeated peptide keeps the value from its last
				// line.
				this.positiveFrequencies[seqFreq[0]]=double.Parse(seqFreq[1]);
				if ((double)positiveFrequencies[seqFreq[0]]<minValue)
				{
					minValue=(double)positiveFrequencies[seqFreq[0]];
				}

				//Check for supression...
				if (chkSuppressOutput.Checked)
				{
					bigStrOfPeptides+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
				else
				{
					txtOutput.Text+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
			}
			sr.Close();
			// Stored after all lines, so the minimum covers every loaded share.
			positiveFrequencies["minimum"]=minValue;
			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=bigStrOfPeptides;
			}
			//Done.
			statusPacket("Done.");
		}

		//Train the program on negative(incorrect) data....
		public void trainNegatives(string inputPath, int peptideLength)
		{
			//Update status
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Training on negative data using peptide length: "+peptideLength+"...");

			//Instantiate arrays to hold strings and frequencies...
			Hashtable frequencies = new Hashtable(20^peptideLength);
			// negativeFrequencies is replaced before the file is read, as in positive training.
			this.negativeFrequencies = new Hashtable(20^peptideLength);
			string textBuffer="";
			string sequence="";
			string peptide="";
			long numberOfPeptides=0;
			int sequenceCounter=0;
			// Counts buffer flushes made when a record's buffer grows past 100,000 nucleotides;
			// the flush runs when the next line is read, before that line is appended.
			int partSequenceCounter=0;

			//Open the flie...
			StreamReader sr=new StreamReader(inputPath);

			//Loop through the file...
			while (sr.Peek()>-1)
			{
				//Get next line...
				textBuffer=sr.ReadLine();

				//If we reached the beginning of a new sequence...
				if (textBuffer.StartsWith(">") || sequence.Length>100000)
				{
					//If this is not the first sequence, then check it...
					if (sequence.Length>0)
					{
						//Read in all peptides...
						for (int i=0; i<=sequence.Length-peptideLength*3; i++)
						{
							/* Read in peptide from strand direction 1 */
							peptide=translateSequence(sequence.Substring(i,peptideLength*3));
							// Each window holds peptideLength codons and starts at every
							// nucleotide offset i, so the loop reads all three forward frames;
							// with length 2, "ATGGCC" gives MA. Windows with a stop or unknown
							// codon give "" and are not counted.
							if (peptide!="")
							{
								if (frequencies.Contains(peptide))
								{
									frequencies[peptide]=((int)frequencies[peptide]+1);
								}
								else
								{
									frequencies[peptide]=1;
								}
								// Translated windows from both strands go into this total, so
								// shares are taken over both.
								numberOfPeptides+=1;
							}

							/* Read in peptide from strand direction 2 */
							char[] c=sequence.Substring(i,peptideLength*3).ToCharArray();
							// Reversing and then complementing the window gives the opposite
							// strand's reading of it, so the three reverse frames are counted too;
							// "ATGGCC" becomes "GGCCAT", which gives GH.
							Array.Reverse(c);
							this.complementSequence(c);
							peptide=translateSequence(new string(c));
							if (peptide!="")
							{
								if (frequencies.Contains(peptide))
								{
									frequencies[peptide]=((int)frequencies[peptide]+1);
								}
								else
								{
									frequencies[peptide]=1;
								}
								numberOfPeptides+=1;
							}
						}
					}
					//Reset for new sequence;
					if (!textBuffer.StartsWith(">"))
					{
						// Keeping the last peptideLength*3-1 nucleotides lets the next chunk
						// continue where this chunk's windows stopped. Example: with length 2, the
						// last 5 nucleotides are carried over, followed by the line just read.
						sequence=sequence.Substring(sequence.Length-(peptideLength*3-1))+textBuffer.Trim();
						// The status line fires once per flush, not per exact 100,000 nucleotides.
						partSequenceCounter+=1;
						statusPacket("  100,000 nucleotides processed ("+partSequenceCounter+").");
					}
					else
					{
						// A header clears the buffer, and sequenceCounter counts headers, so the
						// first header adds one even though no record precedes it.
						sequence="";
						sequenceCounter+=1;
						statusPacket("  Sequence processed.");
					}
				}
				else
				{
					//This is part of a sequence, add it to the buffer...
					sequence+=textBuffer.Trim();
				}
			}
			//Be sure to process any final sequences!
			if (sequence.Length>0)
			{
				// The final leftover buffer is read at every nucleotide offset, as the chunks above
				// are, so all six frames are counted here too.
				for (int j=0; j<=sequence.Length-peptideLength*3; j++)
				{
					/* Read in peptide from strand direction 1 */
					peptide=translateSequence(sequence.Substring(j,peptideLength*3));
					if (peptide!="")
					{
						if (frequencies.Contains(peptide))
						{
							frequencies[peptide]=((int)frequencies[peptide]+1);
						}
						else
						{
							frequencies[peptide]=1;
						}
						numberOfPeptides++;
					}
					/* Read in peptide from strand direction 2 */
					char[] c=sequence.Substring(j,peptideLength*3).ToCharArray();
					Array.Reverse(c);
					this.complementSequence(c);
					peptide=translateSequence(new string(c));
					if (peptide!="")
					{
						if (frequencies.Contains(peptide))
						{
							frequencies[peptide]=((int)frequencies[peptide]+1);
						}
						else
						{
							frequencies[peptide]=1;
						}
						numberOfPeptides+=1;
					}
				}

			}
			//Close the file...
			sr.Close();

			statusPacket("Outputting results... (This could take a while for peptideLength>2).");
			//Build the output...
			string textToOutput="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				textToOutput+=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			else
			{
				txtOutput.Text=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			//Find the frequencies, and output them...
			double minimumValue=100;
			IEnumerator peptides=frequencies.Keys.GetEnumerator();
			while (peptides.MoveNext())
			{
				// Share = count / translated windows from both strands.
				this.negativeFrequencies[peptides.Current]=(double.Parse(frequencies[peptides.Current].ToString())/numberOfPeptides);
				if ((double)negativeFrequencies[peptides.Current]<minimumValue)
				{
					minimumValue=(double)negativeFrequencies[peptides.Current];
				}
				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					textToOutput+=peptides.Current+"\t"+(double)negativeFrequencies[peptides.Current]+"\r\n";
				}
				else
				{
					txtOutput.Text+=peptides.Current+"\t"+(double)negativeFrequencies[peptides.Current]+"\r\n";
				}
			}
			// Stored after the output loop, so it is not written to the output.
			this.negativeFrequencies["minimum"]=minimumValue;
			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=textToOutput;
			}
			statusPacket("Done: "+sequenceCounter+" sequences, "+numberOfPeptides+" nucleotides.");
		}

		//Load negtive (incorrect) data from file...
		public void loadNegatives(string inputPath)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Loading negative frequencies from file: "+inputPath);
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string[] seqFreq;

			textBuffer=sr.ReadLine();
			seqFreq=textBuffer.Split("\t".ToCharArray(),2);
			long numberOfPeptides=long.Parse(seqFreq[0]);
			int peptideLength=int.Parse(seqFreq[1]);
			// As in loadPositives, the header's peptide length overwrites the parameter.
			this.parameters["peptideLength"]=peptideLength;

			negativeFrequencies=new Hashtable(20^peptideLength);
			string bigStrOfFrequencies="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				bigStrOfFrequencies+=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			else
			{
				txtOutput.Text=numberOfPeptides+"\t"+peptideLength+"\r\n";
			}
			double minimumValue=100;
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				seqFreq=textBuffer.Split("\t".ToCharArray(),2);
				// A line with no tab throws; a repeated peptide keeps its last value.
				this.negativeFrequencies[seqFreq[0]]=double.Parse(seqFreq[1]);
				if ((double)negativeFrequencies[seqFreq[0]]<minimumValue)
				{
					minimumValue=(double)negativeFrequencies[seqFreq[0]];
				}
				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					bigStrOfFrequencies+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
				else
				{
					txtOutput.Text+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
			}
			sr.Close();
			this.negativeFrequencies["minimum"]=minimumValue;

			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=bigStrOfFrequencies;
			}

			//Done.
			statusPacket("Done.");
		}

		//Compute log-likelihoods from the positive and negative frequencies...
		private void computeLogLikelihoods()
		{
			//Produce text output...
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);

			statusPacket("Computing Log-Likelihoods...");
			// The table is rebuilt from scratch on every run.
			this.logLikelihoods = new Hashtable(positiveFrequencies.Count);
			// Iterates the negative table's keys, so only peptides seen in negative data get a
			// value. This includes the "minimum" key, which yields one output line labelled
			// minimum before its entry is replaced after the loop.
			IEnumerator peptides=negativeFrequencies.Keys.GetEnumerator();
			string textToOutput="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				// The header estimates peptide length from the size of the positive table: 401
				// entries (400 dipeptides plus "minimum") gives Ln 401 / Ln 20 ≈ 2.0009, rounded
				// to 2. loadLogLikelihoods reads this line as an int.
				textToOutput+=System.Math.Round(System.Math.Log(positiveFrequencies.Count)/System.Math.Log(20))+"\r\n";
			}
			else
			{
				txtOutput.Text=System.Math.Round(System.Math.Log(positiveFrequencies.Count)/System.Math.Log(20))+"\r\n";
			}
			double minimumValue=100;
			while (peptides.MoveNext())
			{
				try
				{
					// Ln(positive share / negative share); e.g. 0.003 / 0.0015 gives Ln 2 ≈ 0.693.
					// A peptide absent from the positive table unboxes null, which throws, and the
					// catch uses the positive minimum in its place.
					this.logLikelihoods[peptides.Current]=System.Math.Log((double)this.positiveFrequencies[peptides.Current]/(double)this.negativeFrequencies[peptides.Current]);
				}
				catch (Exception)
				{
					this.logLikelihoods[peptides.Current]=System.Math.Log((double)this.positiveFrequencies["minimum"]/(double)this.negativeFrequencies[peptides.Current]);
				}
				if ((double)logLikelihoods[peptides.Current]<minimumValue)
				{
					minimumValue=(double)logLikelihoods[peptides.Current];
				}

				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					textToOutput+=peptides.Current+"\t"+(double)logLikelihoods[peptides.Current]+"\r\n";
				}
				else
				{
					txtOutput.Text+=peptides.Current+"\t"+(double)logLikelihoods[peptides.Current]+"\r\n";
				}
			}
			// Overwrites the value computed for the "minimum" key inside the loop with the
			// smallest log-likelihood.
			this.logLikelihoods["minimum"]=minimumValue;
			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=textToOutput;
			}
			statusPacket("Done.");
		}
		
		public void loadLogLikelihoods(string inputPath)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Loading log-likelihoods from file: "+inputPath);
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string[] seqFreq;
			
			// The first line is the bare peptide length, as computeLogLikelihoods writes it;
			// int.Parse throws on anything else.
			int peptideLength=int.Parse(sr.ReadLine());
			this.parameters["peptideLength"]=peptideLength;
			
			logLikelihoods=new Hashtable(20^peptideLength);
			string textToOutput="";
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text="";
				textToOutput+=peptideLength+"\r\n";
			}
			else
			{
				txtOutput.Text=peptideLength+"\r\n";
			}
			double minimumValue=100;
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				seqFreq=textBuffer.Split("\t".ToCharArray(),2);
				// Values are stored as given, and "minimum" is recomputed from the lines read.
				logLikelihoods[seqFreq[0]]=double.Parse(seqFreq[1]);
				if ((double)logLikelihoods[seqFreq[0]]<minimumValue)
				{
					minimumValue=(double)logLikelihoods[seqFreq[0]];
				}
				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					textToOutput+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
				else
				{
					txtOutput.Text+=seqFreq[0]+"\t"+seqFreq[1]+"\r\n";
				}
			}
			sr.Close();
			this.logLikelihoods["minimum"]=minimumValue;
			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=textToOutput;
			}
			statusPacket("Done.");
		}

		//Find Open Reading Frames in a Nucleotide Sequence...
		public void findORFs(string inputPath, int minORFLength)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Finding ORFs for sequence file: "+inputPath+"...");
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string sequence="";
			string orfSequence="";
			// Only the first record is read: a leading header line is skipped, and the next header
			// ends reading.
			textBuffer=sr.ReadLine();
			if (!textBuffer.StartsWith(">"))
			{
				sequence+=textBuffer.Trim();
			}

			//Gobble up sequence...
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				if (textBuffer.StartsWith(">"))
				{
					break;
				}
				sequence+=textBuffer.Trim();
				// The length check runs after each appended line, so the kept sequence can exceed
				// 250,000 characters by up to one line.
				if (sequence.Length>250000)
				{
					statusPacket("NOTE: to increase runtime, ORF Finding truncated at first 250 kb of sequence.");
					break;
				}
			}
			sr.Close();

			//Now, do the calculations...
			//Clear the text box...
			txtOutput.Text="";
			//First, translate the nucleotide chain into aminos...
			//Test every nucleotide as a start/stop...
			string bigString="";
			int orfCounter=0, x, start=0, end=0;

			//Go for each strand direction...
			for (int i=0; i<2; i++)
			{
				//Start from different stop codons...
				//Have to use counter here because foreach is non-determinstic!
				for (int j=0; j<3; j++)
				{
					//Each frame starts with empty buffers...
					orfSequence="";
					// start holds the nucleotide offset of the first codon in the current run.
					start=j;
					//Walk through nucleotides 3 at a time...
					for (int k=j; k<=sequence.Length-3; k+=3)
					{
						// Each codon is translated on its own; a stop codon or a codon with any
						// other character (e.g. N) gives "" and ends the run.
						if (translateSequence(sequence.Substring(k,3))!="")
						{
							//Extend the buffer...
							orfSequence+=translateSequence(sequence.Substring(k,3));
						}
						else
						{
							//String can't be extended!
							//Check if this ORF is long enough...
							if (orfSequence.Length>minORFLength)
							{
								//Output the ORF...
								orfCounter+=1;
								// start and end are nucleotide offsets within the current strand
								// string. On the second pass they index the reverse complement, not
								// the original one.
								end=k-3;
								// Example with minORFLength 100 in frame 0: 101 codons at offsets
								// 0 to 300 and then a stop at 303 give start 0, end 300 (the last
								// translated codon) and an ORF of 101 amino acids; a run of
								// exactly 100 is not longer and is dropped.
								if (chkSuppressOutput.Checked)
								{
									bigString+=">ORF"+orfCounter+" Length: "+orfSequence.Length+" Strand: "+i+" Start: "+start+" End: "+end+"\r\n";
								}
								else
								{
									txtOutput.Text+=">ORF"+orfCounter+" Length: "+orfSequence.Length+" Strand: "+i+" Start: "+start+" End: "+end+"\r\n";
								}
								// Sequence lines are 60 amino acids long; the remainder line after
								// this loop is empty when the length is a multiple of 60, e.g. 120
								// gives two full lines and an empty one.
								for (x=0; x<orfSequence.Length/60; x++)
								{
									if (chkSuppressOutput.Checked)
									{
										bigString+=orfSequence.Substring((x*60),60)+"\r\n";
									}
									else
									{
										txtOutput.Text+=orfSequence.Substring((x*60),60)+"\r\n";
									}
								}
								if (chkSuppressOutput.Checked)
								{
									bigString+=orfSequence.Substring(((orfSequence.Length/60)*60))+"\r\n";
								}
								else
								{
									txtOutput.Text+=orfSequence.Substring(((orfSequence.Length/60)*60))+"\r\n";
								}
								statusPacket("  ORF #"+orfCounter+" Length: "+orfSequence.Length);
							}

							//Reset buffers...
							orfSequence="";
							// The next ORF begins on the codon after the break codon at offset k.
							start=k+3;
						}
					}
				}
				//For the opposite strand!
				char[] a=sequence.ToCharArray();
				// The second strand is the reverse complement of the sequence. The outer loop runs
				// the same three-frame walk over it.
				Array.Reverse(a);
				this.complementSequence(a);
				sequence = new string(a);
				//Repeat the translation frames from above...
				//Rinse and repeat as necessary...
			}

			//Finally, output all the text if we are supressing output.
			if (chkSuppressOutput.Checked)
			{
				// ORF numbering runs across both strands and all frames, so headers are unique
				// within one run.
				txtOutput.Text=bigString;
			}

			statusPacket("Done. "+orfCounter+" ORFs found.");
		}

		//Retrieve scores for exon candidates...
		public void calculateScores(string inputPath, int peptideLength)
		{
			updateStatusDelegate statusPacket = new updateStatusDelegate(this.updateStatus);
			statusPacket("Calculating scores of ORFs for sequence file: "+inputPath+"...");
			StreamReader sr=new StreamReader(inputPath);
			string textBuffer="";
			string header="";
			string sequence="";
			double score;
			double probability;
			string rating;
			int counter=0;
			//Clear output text...
			txtOutput.Text="";
			string bigString="";
			// Records are scored as the next header arrives, and the last record after the loop.
			while (sr.Peek()>-1)
			{
				textBuffer=sr.ReadLine();
				//Handle fasta CRLF separators...
				if (textBuffer.StartsWith(">"))
				{
					//Calculate score for previous sequence...
					if (sequence.Length>0)
					{
						// Filtering runs after the non-empty check, so a record with no amino-acid
						// letters reaches the division with length 0 and gives NaN; NaN fails
						// every threshold and is rated Low.
						sequence=Regex.Replace(sequence,"[^ACDEFGHIKLMNPQRSTVWY]","");
						score=0;
						// The scoring windows follow the same bound used in training, through the last
						// full window, so both count windows the same way.
						for (int i=0; i<=sequence.Length-peptideLength; i++)
						{
							try
							{
								// A window missing from the table unboxes null and throws; the
								// catch adds logLikelihoods["minimum"] instead.
								score+=(double)this.logLikelihoods[sequence.Substring(i,peptideLength)];
							}
							catch (Exception)
							{
								score+=(double)this.logLikelihoods["minimum"];
							}				
						}
						// Dividing by the sequence length, not the window count, puts short and
						// long sequences on the same scale.
						score/=sequence.Length;
						// With the default parameters, a score of 0.3195 gives z = (0.3195 −
						// 0.1435) / 0.1755 ≈ 1.003 and a probability of about 0.84, which is above
						// .667 but not above .9, so the rating is High.
						probability = CumulativeNormalDistribution((score-(double)this.parameters["meanExonScore"])/(double)this.parameters["standardDeviationExonScore"]);
						if (probability>.9)
						{
							rating="Very High";
						}
						else if (probability>.667)
						{
							rating="High";
						}
						else if (probability>.333)
						{
							rating="Medium";
						}
						else
						{
							rating="Low";
						}
						//Check for suppression...
						if (chkSuppressOutput.Checked)
						{
							// Each row holds the header, filtered length, score and rating,
							// tab-separated.
							bigString+=header+"\t"+sequence.Length+"\t"+score+"\t "+rating+"\r\n";
						}
						else
						{
							txtOutput.Text+=header+"\t"+sequence.Length+"\t"+score+"\t "+rating+"\r\n";
						}
					}
					//Start new sequence...
					header=textBuffer;
					sequence="";
					counter++;
					// Status shows at counts 1, 101, 201 and so on, counted by header lines.
					if (counter%100==1)
					{
						statusPacket("  "+counter+" sequences processed...");
					}
				}
				else
				{
					//Append Sequence...
					sequence+=textBuffer.Trim();
				}
			}
			sr.Close();
			//Handle things still left in buffer...
			if (sequence.Length>0)
			{
				// Same scoring as inside the loop, for the last record, which no header follows.
				sequence=Regex.Replace(sequence,"[^ACDEFGHIKLMNPQRSTVWY]","");
				score=0;
				for (int i=0; i<=sequence.Length-peptideLength; i++)
				{
					try
					{
						score+=(double)this.logLikelihoods[sequence.Substring(i,peptideLength)];
					}
					catch (Exception)
					{
						score+=(double)this.logLikelihoods["minimum"];
					}	
				}
				score/=sequence.Length;
				probability = CumulativeNormalDistribution((score-(double)this.parameters["meanExonScore"])/(double)this.parameters["standardDeviationExonScore"]);
				if (probability>.9)
				{
					rating="Very High";
				}
				else if (probability>.667)
				{
					rating="High";
				}
				else if (probability>.333)
				{
					rating="Medium";
				}
				else
				{
					rating="Low";
				}
				//Check for suppression...
				if (chkSuppressOutput.Checked)
				{
					bigString+=header+"\t"+sequence.Length+"\t"+score+"\t "+rating+"\r\n";
				}
				else
				{
					txtOutput.Text+=header+"\t"+sequence.Length+"\t"+score+"\t "+rating+"\r\n";
				}
				
			}
			//Check for suppression...
			if (chkSuppressOutput.Checked)
			{
				txtOutput.Text=bigString;
			}
			statusPacket("Done.");
		}
	}
}

/*
 * Builds a printable PDF of a planned workout or of a logged workout and hands it to a platform
 * file service to save and share. Each GetPdfDoc overload first builds a file name, then calls
 * GetPDFDocument to create a Letter-size document with a header and a page-number footer. It then
 * builds a grid of exercises and sets and calls CreatePDF to draw, serialize and save it. The
 * result comes from the shared sucess field: CreatePDF sets it to the value the save call returns,
 * and the catch blocks set it to false. GetGridHeaders supplies the summary and column-title rows
 * that both grid builders start from.
 */
using SkiaSharp;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using System;
using System.Collections.Generic;
using System.IO;
using Syncfusion.Drawing;
using Xamarin.Forms;
using ixvaTec.Convertors;
using System.Threading.Tasks;
using Fitness.Shared.Database.Model;
using Fitness.Shared.Resx;
using Fitness.Shared.Database.Akavache;
using Syncfusion.Pdf.Xmp;
using Fitness.Shared.Components;
using Fitness.Shared.Helpers;
using Fitness.Shared.Helpers.File;
using System.Reflection;
using Color = Syncfusion.Drawing.Color;

namespace ixvaTec.Helpers.File
{
    /// <summary>
    /// Stateful helper: each export overwrites filename and sucess, so one instance should not run
    /// two exports at the same time.
    /// </summary>
    public class File
    {
        /// <summary>
        /// Result of the latest export; CreatePDF sets it from IFile.Save and the GetPdfDoc catch
        /// blocks set it to false. It is not reset at the start of a call, so a call that fails
        /// before saving returns false only through its catch block.
        /// </summary>
        private bool sucess;

        /// <summary>
        /// Name of the last generated PDF, set by GetPdfDoc before CreatePDF passes it to the file
        /// service.
        /// </summary>
        public string filename { get; set; }

        public File()
        {
        }

        private PdfPageTemplateElement CreateBody(RectangleF bounds, PdfPage page, List<WorkoutExercisesGrouped> WorkoutExercises, Workout Workout, byte[] iconbytes, Language lang = null)
        {
            return null;
        }

        //Save the PDF
        public async Task<bool> GetPdfDoc(List<WorkoutExercisesGrouped> WorkoutExercises, Workout workout, Language lang = null)
        {
            // Export for a planned workout, where set rows carry the targets and leave blank
            // spaces to fill in by hand. If getPdfDocTablesWorkout fails it returns null,
            // ApplyBuiltinStyle in CreatePDF then throws, and this catch makes the method return
            // false.
            try
            {
                // Only the date part gets spaces and colons replaced here; the name keeps its
                // spaces and only has slashes swapped. A workout named "Push/Pull Day" gives
                // "Push_Pull Day_" followed by the date text with slashes, spaces and colons
                // turned into underscores, then ".pdf".
                filename = $"{workout.name.Trim().Replace("/", "_")}_{workout.DateCreatedLocal.DateTime.ToString().Replace("/", "_").Replace(' ', '_').Replace(":", "_")}.pdf";
                PdfDocument pdfDocument;
                PdfPage page;
                GetPDFDocument(out pdfDocument, out page);

                PdfGrid pdfGrid = getPdfDocTablesWorkout(workout, WorkoutExercises, page, lang);
                await CreatePDF(pdfDocument, page, pdfGrid);
            }
            catch (Exception ex)
            {
                sucess = false;
                ex.Report("getPdfDoc- workout", workout);
            };

            return sucess;
        }

        /// <summary>
        /// Export for a completed workout log, where each set row shows what was actually done,
        /// including weight and unit.
        /// </summary>
        public async Task<bool> GetPdfDoc(List<WorkoutLogExercisesGrouped> WorkoutExercises, WorkoutLog workoutLog, Language lang = null)
        {
            try
            {
                // Unlike the workout overload, the replacements run over the whole string, so
                // spaces in the log name also become underscores: "Push Day" gives "Push_Day_"
                // plus the date.
                filename = $"{workoutLog.name.Trim().Replace("/", "_")}_{workoutLog.DateCreatedLocal.DateTime.ToString()}".Replace("/", "_").Replace(' ', '_').Replace(":", "_") + ".pdf";
                PdfDocument pdfDocument;
                PdfPage page;
                GetPDFDocument(out pdfDocument, out page);
                PdfGrid pdfGrid = getPdfDocTablesWorkoutLog(workoutLog, WorkoutExercises, page, lang);
                await CreatePDF(pdfDocument, page, pdfGrid);
            }
            catch (Exception ex)
            {
                sucess = false;
                // The log object is passed to Report along with a label naming which overload
                // failed.
                ex.Report("getPdfDoc- workoutlog", workoutLog);
            };

            return sucess;
        }

        /// <summary>
        /// Final step shared by both overloads, run only after the grid is fully built. It styles
        /// and draws the grid on the first page, writes the document into a memory stream and
        /// closes it, then stores the file service's result in sucess.
        /// </summary>
        private async Task CreatePDF(PdfDocument pdfDocument, PdfPage page, PdfGrid pdfGrid)
        {
            //Set the author name.
            pdfDocument.DocumentInformation.Author = "ixvaTec Fitness & Training";
            //Apply style to the table.
            pdfGrid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable5);
            //Draw the grid in the PDF page.
            pdfGrid.Draw(page, new PointF(0, Device.Idiom == TargetIdiom.Phone ? 133 : 184));

            // Save the PDF document to stream.
            MemoryStream stream = new MemoryStream();
            // Save must come before Close(true), because closing with true releases the document's
            // resources and leaves nothing to serialize.
            pdfDocument.Save(stream);
            //Close the document.
            pdfDocument.Close(true);
            //return generated stream to share
            sucess = await DependencyService.Get<IFile>().Save(filename, stream, true);
        }

        /// <summary>
        /// Creates the document and its first page, fills XMP basic-schema metadata, and installs
        /// the header and footer as document templates. Templates on pdfDocument.Template apply to
        /// every page, including pages added later when a long grid spills over.
        /// </summary>
        private void GetPDFDocument(out PdfDocument pdfDocument, out PdfPage page)
        {
            //Create a new PDF document.
            pdfDocument = new PdfDocument();
            //Set the page size of the PDF document.
            pdfDocument.PageSettings.Size = PdfPageSize.Letter;
            //Create a XMP metadata.
            var metadata = ((PdfDocumentBase)pdfDocument).DocumentInformation.XmpMetadata.BasicSchema;
            //Set the advertisement specific properties.
            metadata.Advisory.Add("advisory");
            metadata.BaseURL = new Uri("https://www.gym-app.example");
            metadata.CreateDate = DateTime.Now;
            metadata.CreatorTool = "creator tool";
            metadata.Identifier.Add("identifier");
            metadata.Label = "label";
            metadata.MetadataDate = DateTime.Now;
            metadata.ModifyDate = DateTime.Now;
            metadata.Nickname = "ixvaTec";
            // Rating is a list in the XMP basic schema, so values are added rather than assigned.
            metadata.Rating.Add(-25);


            //Add a page to the document
            page = pdfDocument.Pages.Add();
            //Get the page clientsize
            SizeF clientsize = pdfDocument.Pages[0].GetClientSize();
            // Header sizing uses the client size of the first page, which the line just above this
            // one reads after the page has been added.
            PointF position = new PointF(0.0f, 20);
            //Create the header template
            PdfPageTemplateElement header = CreateHeader(pdfDocument, clientsize);
            //Assign the PDF page headers
            pdfDocument.Template.Top = header;
            //Create the footer template
            PdfPageTemplateElement footer = CreateFooter(new RectangleF(0, 0, clientsize.Width, 20), clientsize);
            //Assign the PDF page footers
            pdfDocument.Template.Bottom = footer;
        }

        /// <summary>
        /// Footer shows "Page N - M" using a composite field. The page-number and page-count fields
        /// are automatic and get resolved for each page when the template is drawn. For page 2 of 5
        /// it reads AppRes.Page followed by " 2 - 5".
        /// </summary>
        private static PdfPageTemplateElement CreateFooter(RectangleF bounds, SizeF clientsize)
        {
            //Create a new instance of the PdfPageTemplateElement by passing the footer bounds.
            PdfPageTemplateElement footer = new PdfPageTemplateElement(bounds);
            PdfBrush solidBrush = new PdfSolidBrush(Color.Black);
            PdfStandardFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 7);
            //Create a PdfCompositeField object to insert the page number.
            PdfPageNumberField number = new PdfPageNumberField(font, (PdfBrush)solidBrush);
            PdfPageCountField count = new PdfPageCountField(font, (PdfBrush)solidBrush);
            // {0} and {1} are filled in the order of the field array: current page number first,
            // total page count second.
            PdfCompositeField compositeField = new PdfCompositeField(font, (PdfBrush)solidBrush, AppRes.Page + " {0} - {1}", new PdfAutomaticField[] { number, count });
            compositeField.Bounds = footer.Bounds;
            // Drawing starts at half the client width, so the text begins at the horizontal middle
            // rather than being centered on it.
            compositeField.Draw(footer.Graphics, new PointF(clientsize.Width / 2, 0));

            return footer;
        }

        /// <summary>
        /// Header template: a title at y=10, a link line at y=40, today's short date at y=60, and
        /// the app icon at the right. The template is placed 20 points down and is imagesize + 40
        /// high, so it is 136 points on phones and 184 elsewhere.
        /// </summary>
        private PdfPageTemplateElement CreateHeader(PdfDocument pdfDocument, SizeF size)
        {
            // Phones get a smaller icon (96 vs 144), which also shrinks the header height and the
            // icon's offset from the right edge.
            float imagesize = Device.Idiom == TargetIdiom.Phone ? 96 : 144;
            //Create template element with the bounds.
            PdfPageTemplateElement header = new PdfPageTemplateElement(new RectangleF(0, 20, size.Width, imagesize + 40));
            header.Alignment = Syncfusion.Pdf.PdfAlignmentStyle.TopCenter;
            System.Reflection.Assembly assembly = IntrospectionExtensions.GetTypeInfo(typeof(App)).Assembly;
            // The icon is read from a resource embedded in the assembly that defines App, not from
            // the file system.
            Stream iconstream = assembly.GetManifestResourceStream("ixvaTec.Images.icon.png");
            string url = "https://www.gym-app.example/";
            PdfBrush brush = new PdfSolidBrush(Color.Blue);
            PdfFont font = new PdfStandardFont(PdfFontFamily.Courier, 12, PdfFontStyle.Underline);
            // The link is drawn in underlined blue Courier to look like a hyperlink; it is plain
            // text with no link annotation.
            header.Graphics.DrawString(url, font, brush, new PointF(0, 40));
            //set the page title
            PdfFont titlefont = new PdfStandardFont(PdfFontFamily.TimesRoman, 22, PdfFontStyle.Bold);
            PdfBrush titlebrush = new PdfSolidBrush(Color.Black);
            header.Graphics.DrawString("ixvaTec Fitness & Training", titlefont, titlebrush, new PointF(0, 10));

            PdfFont Datefont = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            PdfBrush Datebrush = new PdfSolidBrush(Color.Gray);
            header.Graphics.DrawString(System.DateTime.Now.ToShortDateString(), Datefont, Datebrush, new PointF(0, 60));

            //add the image into template
            header.Graphics.DrawImage(PdfImage.FromStream(iconstream), new RectangleF(size.Width - (imagesize + 40), 0, imagesize, imagesize));
            return header;
        }

        /// <summary>
        /// Loads the normal-style Arial typeface through SkiaSharp and copies its bytes into a
        /// MemoryStream. Returns null if SkiaSharp gives no stream or an empty one, which would
        /// make the later PdfTrueTypeFont construction fail inside the callers' try blocks.
        /// </summary>
        private static Stream GetFontStream(string fontName)
        {
            var stream = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Normal).OpenStream();
            if (stream?.Length > 0)
            {
                var bytes = new byte[stream.Length];
                // SkiaSharp's Read(buffer, size) fills the byte array from the native stream; that
                // stream is disposed right after, and the copy in memory is what the PDF fonts
                // read.
                stream.Read(bytes, stream.Length);
                stream.Dispose();
                return new MemoryStream(bytes);
            }

            return null;
        }

        /// <summary>
        /// Builds the table for a workout log. There is one main row per exercise, and column 0
        /// holds the group's display order spanning all rows of that group. Column 3 holds a nested
        /// grid: a header with a "Done" banner over Reps / blank / Weight, then one light-gray
        /// detail row per logged set. Any exception is reported and null is returned.
        /// </summary>
        private PdfGrid getPdfDocTablesWorkoutLog(WorkoutLog workoutlog, List<WorkoutLogExercisesGrouped> workoutExercisesGrouped, PdfPage page, Language lang = null)
        {
            try
            {
                Stream fontStream = GetFontStream("Arial Unicode Ms");
                // The same font stream feeds the header fonts in GetGridHeaders and the 12-point
                // body font below. Missing totals on the log default to 0.
                PdfGrid TableSourceDocument = GetGridHeaders(workoutlog.name, workoutlog.totalExercises ?? 0, workoutlog.totalSets ?? 0, workoutlog.totalCardioTime, workoutlog.totalTime, fontStream);
                PdfTrueTypeFont font = new PdfTrueTypeFont(fontStream, 12f);
                TableSourceDocument.Style = new PdfGridStyle() { Font = font };

                foreach (var source in workoutExercisesGrouped)
                {
                    PdfGridRow row = TableSourceDocument.Rows.Add();
                    // The order cell spans one row per exercise in the group. For a superset of 2
                    // exercises, the first exercise fills this row, and a second row is added at
                    // the end of the loop for the next exercise.
                    row.Cells[0].RowSpan = source.WorkoutExerciseMappings.Count;
                    row.Cells[0].Value = source.DisplayOrder.ToString();

                    foreach (var workoutexercise in source.WorkoutExerciseMappings)
                    {
                        // Uses the exercise's own name if it is non-empty, otherwise the name
                        // stored on the first logged set, otherwise an empty string.
                        row.Cells[1].Value = workoutexercise.exercise?.name?.Length > 0 ? workoutexercise.exercise.name : (workoutexercise.WorkoutLogSetMappings?.Count > 0 ? workoutexercise.WorkoutLogSetMappings[0].ExerciseName : "");
                        string equipmentsstring = "";
                        // Builds ",a,b" and then drops the leading comma. Equipments Barbell and
                        // Bench under category Chest give "Chest / Barbell,Bench". A null category
                        // gives " / Barbell,Bench".
                        workoutexercise.exercise.Equipments.ForEach(s => equipmentsstring += "," + s.name);
                        row.Cells[2].Value = workoutexercise.exercise.ExerciseCategory?.name + " / " + (equipmentsstring.Length > 0 ? equipmentsstring.Remove(0, 1) : "");

                        PdfGrid pdfSetGrid = new PdfGrid();
                        pdfSetGrid.Style = new PdfGridStyle() { Font = font };
                        // The log's set grid has a single column; the whole Done / Reps / Weight
                        // banner sits as a nested grid in its header cell.
                        pdfSetGrid.Columns.Add(1);
                        pdfSetGrid.Headers.Add(1);


                        PdfGridRow setheader = pdfSetGrid.Headers[0];

                        PdfGrid PdfGridSet = new PdfGrid();
                        PdfGridSet.Style = new PdfGridStyle() { Font = font };
                        PdfGridSet.Columns.Add(3);
                        PdfGridSet.Headers.Add(1);
                        PdfGridRow stage = PdfGridSet.Rows.Add();
                        stage.Cells[0].Value = AppRes.Done;
                        stage.Cells[0].ColumnSpan = 3;
                        PdfGridRow stageRow = PdfGridSet.Rows.Add();
                        stageRow.Cells[0].Value = AppRes.Reps;
                        stageRow.Cells[1].Value = " ";
                        stageRow.Cells[2].Value = AppRes.Weight;
                        setheader.Cells[0].Value = PdfGridSet;

                        PdfGridCellStyle cellstyle = new PdfGridCellStyle();
                        cellstyle.Borders.All = PdfPens.White;
                        PdfBrush backgroundBrush = PdfBrushes.White;

                        if (workoutexercise.WorkoutLogSetMappings?.Count > 0)
                        {

                            foreach (var workoutExSets in workoutexercise.WorkoutLogSetMappings)
                            {
                                string amount = workoutExSets.SetNumber + ") ";
                                // The set label starts with the set number. AMRAP sets show the
                                // set type name plus the to-failure text, Time sets show the
                                // executed amount in minutes, and all others show it as reps. For
                                // set 2 with 10 reps the label is "2) 10 " followed by
                                // AppRes.Reps.
                                if (workoutExSets.SetTypeId == (long)SetTypes.AMRAP)
                                {
                                    amount += workoutExSets.SetTypeExec.name + AppRes.ToFailure;
                                }
                                else if (workoutExSets.SetTypeId == (long)SetTypes.Time)
                                {
                                    amount += workoutExSets.AmountExec + " " + AppRes.minSignLong;
                                }
                                else
                                {
                                    amount += workoutExSets.AmountExec + " " + AppRes.Reps;
                                }

                                PdfGridRow setRow = pdfSetGrid.Rows.Add();
                                PdfBrush setbackgroundBrush = new PdfSolidBrush(Color.LightGray);
                                PdfGrid PdfGridSetDetail = new PdfGrid();
                                PdfGridSetDetail.Style = new PdfGridStyle() { Font = font, BackgroundBrush = setbackgroundBrush };
                                PdfGridSetDetail.Columns.Add(3);
                                PdfGridSetDetail.Headers.Add(1);
                                PdfGridRow setstage = PdfGridSetDetail.Rows.Add();
                                setstage.Cells[0].Value = amount;
                                setstage.Cells[1].Value = "X";
                                // The third column shows the executed weight followed by its unit
                                // name.
                                setstage.Cells[2].Value = workoutExSets.Weight + " " + workoutExSets.WeightUnitExec.name;

                                setRow.Cells[0].Value = PdfGridSetDetail;
                            }
                        }

                        row.Cells[3].Value = pdfSetGrid;
                        // Only multi-exercise groups add a row here. Its order cell is blank
                        // because column 0 of the group's first row already spans it, and the next
                        // exercise writes into this new row.
                        if (source.WorkoutExerciseMappings.Count > 1)
                        {
                            row = TableSourceDocument.Rows.Add();
                            row.Cells[0].Value = "";
                        }
                    }
                }

                return TableSourceDocument;
            }
            catch (Exception ex)
            {
                ex.Report();
                return null;
            }
        }

        /// <summary>
        /// Builds the table for a planned workout. The layout matches the log table, but the set
        /// grid has two columns: the target description on the left and a blank Reps / X / Weight
        /// grid on the right for filling in by hand.
        /// </summary>
        private PdfGrid getPdfDocTablesWorkout(Workout workout, List<WorkoutExercisesGrouped> workoutExercisesGrouped, PdfPage page, Language lang = null)
        {
            try
            {
                Stream fontStream = GetFontStream("Arial Unicode Ms");
                PdfGrid TableSourceDocument = GetGridHeaders(workout.name, workout.totalExercises ?? 0, workout.totalSets ?? 0, workout.totalCardioTime, workout.totalTime, fontStream);
                PdfTrueTypeFont font = new PdfTrueTypeFont(fontStream, 12f);
                TableSourceDocument.Style = new PdfGridStyle() { Font = font };

                foreach (var source in workoutExercisesGrouped)
                {
                    PdfGridRow row = TableSourceDocument.Rows.Add();
                    row.Cells[0].RowSpan = source.WorkoutExerciseMappings.Count;
                    row.Cells[0].Value = source.DisplayOrder.ToString();

                    foreach (var workoutexercise in source.WorkoutExerciseMappings)
                    {
                        // Unlike the log table, the name is read directly from the exercise, with
                        // no fallback to set data.
                        row.Cells[1].Value = workoutexercise.exercise.name;
                        string equipmentsstring = "";
                        workoutexercise.exercise.Equipments.ForEach(s => equipmentsstring += "," + s.name);
                        row.Cells[2].Value = workoutexercise.exercise.ExerciseCategory?.name + " / " + (equipmentsstring.Length > 0 ? equipmentsstring.Remove(0, 1) : "");

                        PdfGrid pdfSetGrid = new PdfGrid();
                        pdfSetGrid.Style = new PdfGridStyle() { Font = font };
                        pdfSetGrid.Columns.Add(2);
                        pdfSetGrid.Headers.Add(1);
                        PdfGridRow setheader = pdfSetGrid.Headers[0];
                        // The set grid's header pairs the "Target" label with the Done / Reps /
                        // Weight banner grid in the second column.
                        setheader.Cells[0].Value = AppRes.Target;

                        PdfGrid PdfGridSet = new PdfGrid();
                        PdfGridSet.Style = new PdfGridStyle() { Font = font };
                        PdfGridSet.Columns.Add(3);
                        PdfGridSet.Headers.Add(1);
                        PdfGridRow stage = PdfGridSet.Rows.Add();
                        stage.Cells[0].Value = AppRes.Done;
                        stage.Cells[0].ColumnSpan = 3;
                        PdfGridRow stageRow = PdfGridSet.Rows.Add();
                        stageRow.Cells[0].Value = AppRes.Reps;
                        stageRow.Cells[1].Value = " ";
                        stageRow.Cells[2].Value = AppRes.Weight;
                        setheader.Cells[1].Value = PdfGridSet;

                        PdfGridCellStyle cellstyle = new PdfGridCellStyle();
                        cellstyle.Borders.All = PdfPens.White;
                        PdfBrush backgroundBrush = PdfBrushes.White;

                        if (workoutexercise.WorkoutSetMappings?.Count > 0)
                        {
                            foreach (var workoutExSets in workoutexercise.WorkoutSetMappings)
                            {
                                string amount = workoutExSets.SetNumber + ") ";
                                if (workoutExSets.SetTypeId == (long)SetTypes.AMRAP)
                                {
                                    amount += workoutExSets.SetTypeExec.name + AppRes.ToFailure;
                                }
                                else if (workoutExSets.SetTypeId == (long)SetTypes.Time)
                                {
                                    amount += workoutExSets.AmountExec + " " + AppRes.minSignLong;
                                }
                                else
                                {
                                    amount += workoutExSets.AmountExec + " " + AppRes.Reps;
                                }

                                PdfGridRow setRow = pdfSetGrid.Rows.Add();
                                setRow.Cells[0].Value = amount;

                                PdfGrid PdfGridSetDetail = new PdfGrid();
                                // The detail grid uses a white background, so the write-in boxes
                                // print blank, unlike the light-gray rows in the log table.
                                PdfGridSetDetail.Style = new PdfGridStyle() { Font = font, BackgroundBrush = backgroundBrush };
                                PdfGridSetDetail.Columns.Add(3);
                                PdfGridSetDetail.Headers.Add(1);
                                PdfGridRow setstage = PdfGridSetDetail.Rows.Add();
                                setstage.Cells[0].Value = "";
                                setstage.Cells[1].Value = "X";
                                setstage.Cells[2].Value = "";
                                setRow.Cells[1].Value = PdfGridSetDetail;
                            }
                        }

                        row.Cells[3].Value = pdfSetGrid;
                        if (source.WorkoutExerciseMappings.Count > 1)
                        {
                            row = TableSourceDocument.Rows.Add();
                            row.Cells[0].Value = "";
                        }
                    }
                }

                return TableSourceDocument;
            }
            catch (Exception ex)
            {
                ex.Report();
                return null;
            }
        }


        /// <summary>
        /// Creates the 4-column base grid shared by both tables, with four header rows. Row 0 is
        /// the workout name in 24-point bold spanning all columns. Row 1 holds the summary labels
        /// and row 2 the summary values in 18-point bold. Row 3 holds the column titles for order,
        /// name, muscle/equipment and sets/reps.
        /// </summary>
        private static PdfGrid GetGridHeaders(string name, int exercisecount, int setscount, int totalcardio, int totaltime, Stream fontStream)
        {
            PdfGrid grid = new PdfGrid();

            PdfFont headerHeaderFont = new PdfTrueTypeFont(fontStream, 18f, PdfFontStyle.Bold);
            PdfFont headerFooterFont = new PdfTrueTypeFont(fontStream, 24f, PdfFontStyle.Bold);
            grid.Columns.Add(4);
            grid.Headers.Add(4);

            PdfGridRow headerheader = grid.Headers[0];
            headerheader.Style = new PdfGridRowStyle() { Font = headerFooterFont, BackgroundBrush = PdfBrushes.Transparent };
            headerheader.Cells[0].Value = name.ToUpper();
            headerheader.Cells[0].ColumnSpan = 4;

            PdfGridRow header = grid.Headers[1];
            header.Style = new PdfGridRowStyle() { Font = headerHeaderFont, BackgroundBrush = PdfBrushes.Transparent };
            TimeConvertor converter = new TimeConvertor();
            // TimeConvertor output is turned into a string and cast to FormattedString.
            // Xamarin.Forms converts a string to a FormattedString with a single span, so
            // Spans[0].Text below is the whole converted text.
            FormattedString totaltimeformatted = (FormattedString)converter.Convert(totaltime, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();
            FormattedString totalcardioformatted = (FormattedString)converter.Convert(totalcardio, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();
            header.Cells[0].Value = AppRes.Exercises.ToUpper();
            header.Cells[1].Value = AppRes.Sets.ToUpper();
            header.Cells[2].Value = AppRes.CardioTime.ToUpper();
            header.Cells[3].Value = AppRes.TotalTime.ToUpper();
            PdfGridRow header1 = grid.Headers[2];
            header1.Style = new PdfGridRowStyle() { Font = headerHeaderFont, BackgroundBrush = PdfBrushes.Transparent };
            header1.Cells[0].Value = (exercisecount).ToString();
            header1.Cells[1].Value = (setscount).ToString();
            header1.Cells[2].Value = totalcardioformatted.Spans[0].Text;
            header1.Cells[3].Value = totaltimeformatted.Spans[0].Text;

            PdfGridRow header2 = grid.Headers[3];
            header2.Style = new PdfGridRowStyle() { Font = headerHeaderFont, BackgroundBrush = PdfBrushes.Transparent };
            header2.Cells[0].Value = AppRes.Order;
            header2.Cells[1].Value = AppRes.ExerciseName;
            header2.Cells[2].Value = AppRes.Muscle + "/" + AppRes.Equipment;
            header2.Cells[3].Value = AppRes.Sets + "&" + AppRes.Reps;
            // Assigning a new style object replaces the one set at the start of this row, so the
            // column-title row keeps the AliceBlue background style.
            header2.Style = new PdfGridRowStyle() { BackgroundBrush = PdfBrushes.AliceBlue };
            return grid;
        }
    }
}

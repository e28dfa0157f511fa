/*
 * Manages reagent series in one of two modes fixed at construction: normal mode lists only
 * non-test series of the currently selected methodic, and testing mode lists every series and
 * every methodic. The testing flag is read throughout the command checks and by RemoveRecords, so
 * series that are not test series are only viewable in testing mode and cannot be edited or
 * deleted there. SpecialInitialize builds the virtualized collections; setting SelectedMethodic
 * updates the id that the normal-mode filter reads and refreshes the records. A shared barcode
 * configuration carries printer name and barcode size to the edit model and to both printing
 * methods.
 */
using System;
using System.Linq.Expressions;
using CommonLib;
using DataAccess.Entities;
using MethodicCreationLib.BaseViewModels;
using Utilities.DataVirtualization;
using System.Collections.Generic;
using System.Windows;
using MethodicDescriptionLib.Publication;
using System.Linq;
using System.Windows.Shell;
using MethodicCreationLib.View;
using DataAccess.Providers;
using ControlLibrary.SpecialControls;
using SubSonic.Query;
using SubSonic.DataProviders;

namespace MethodicCreationLib.ViewModel
{
    /// <summary>
    /// Модель представления серий реагентов
    /// </summary>
    public class vmReagentSeries : vmRecordList<ReagentSerie, viewReagentSeries, vmReagentSerieEdit, viewReagentSerieEdit>
    {
        /// <summary>
        /// Находится ли система в режиме тестирования
        /// </summary>
        readonly bool isInTestingMode;

        /// <summary>
        /// Коллекция методик
        /// </summary>
        VirtualizingCollection<Methodic> methodics;

        /// <summary>
        /// Выбранная методика
        /// </summary>
        Methodic selectedMethodic;

        /// <summary>
        /// Инициализация модели редактирования серии
        /// </summary>
        /// <param name="vmEdit">Модель редактирования.</param>
        /// <param name="record">Редактируемая серия.</param>
        protected override void InitializeEdit(vmReagentSerieEdit vmEdit, ReagentSerie record)
        {
            // The edit model gets this same configuration instance rather than its own, so it
            // works with the printer and barcode size passed to this model's constructor.
            base.InitializeEdit(vmEdit, record);
            vmEdit.barcodeConf = barcodeConf;
        }

        /// <summary>
        /// Идентификатор выбранной методики, ID=-1 значит что методик не выбрано
        /// </summary>
        long selectedMethodicId = -1;


        /// <summary>
        /// Конфигурационный объект для штрих-кодирования. Спецальные поля, для печати.
        /// </summary>
        readonly BarcodeConfiguration barcodeConf = new BarcodeConfiguration();

        /// <summary>
        /// Конструктор модели.
        /// </summary>
        /// <param name="barcodeSize">Размер штрих-кода.</param>
        /// <param name="barcodePrinter">Выбранный принтер штрих-кодов.</param>
        public vmReagentSeries(int barcodeSize, string barcodePrinter)
        { try { SpecialInitialize(barcodeSize, barcodePrinter); } catch (Exception ex) { new UnknownException(ex); } }

        /// <summary>
        /// Конструктор модели.
        /// </summary>
        /// <param name="isInTestingMode">Находится ли система в режиме тестирования.</param>
        /// <param name="barcodeSize">Размер штрих-кода.</param>
        /// <param name="barcodePrinter">Выбранный принтер штрих-кодов.</param>
        public vmReagentSeries(bool isInTestingMode, int barcodeSize, string barcodePrinter)
        {
            // This constructor sets the flag before SpecialInitialize because the display name and
            // the collection filters are chosen from it; the other constructor leaves it false,
            // giving normal mode.
            try
            {
                this.isInTestingMode = isInTestingMode;

                // The property is read-only, so a change notification is raised by hand once the
                // backing field is set.
                OnPropertyChanged<vmReagentSeries>(o => o.IsInTestingMode);
                
                SpecialInitialize(barcodeSize, barcodePrinter);
            }
            catch (Exception ex) { new UnknownException(ex); }
        }

        /// <summary>
        /// Инициализация 
        /// </summary>
        protected override void Initialize()
        { 
        }

        /// <summary>
        /// Инициализация модели
        /// </summary>
        void SpecialInitialize(int barcodeSize, string barcodePrinter)
        {
            // These assignments sit outside the inner try, so a failure here reaches the
            // constructor's own catch instead.
            barcodeConf.BarcodeSize = barcodeSize;
            barcodeConf.BarcodePrinter = barcodePrinter;

            try
            {
                if (isInTestingMode) DisplayName = "Серии реагентов для тестирования методик";
                else DisplayName = "Управление сериями наборов реагентов";
                RecordName = "Серия набора реагентов";

                // In testing mode the providers get no filter, so test and non-test series of all
                // methodics, and methodics of any status, are listed.
                if (isInTestingMode)
                {
                    records = new VirtualizingCollection<ReagentSerie>(new ItemsProvider<ReagentSerie>());

                    methodics = new VirtualizingCollection<Methodic>(new ItemsProvider<Methodic>());
                }
                else
                {
                    // выбираем только обычные реагенты без тестовых
                    records = new VirtualizingCollection<ReagentSerie>(new ItemsProvider<ReagentSerie>(o => o.IsTestSerie == 0 && o.IdMethodic == selectedMethodicId));

                    // выбираем методики со статусом "Утвержден"(5) и "На пересмотра"(7)
                    methodics = new VirtualizingCollection<Methodic>(new ItemsProvider<Methodic>(m => m.Status == (int)E_MethodicStatus.AllowedToUse || m.Status == (int)E_MethodicStatus.Repair));
                }

                // Both collections are replaced wholesale, so bound views are told to re-read
                // them.
                OnPropertyChanged<vmReagentSeries>(o => o.Records);
                OnPropertyChanged<vmReagentSeries>(o => o.Methodics);
            }
            catch (Exception ex) { new UnknownException(ex); }
        }

        /// <summary>
        /// На тему возможности редактирования выбранной серии
        /// </summary>
        /// <param name="obj">Выбранная серия.</param>
        /// <returns>Возможна ли операция редактмрованния.</returns>
        protected override bool OnEditCanExecute(object obj)
        {
            try
            {
                // A null or non-series argument falls through to the false at the end, which
                // disables the edit command.
                if (obj != null && obj is ReagentSerie)
                {
                    if (isInTestingMode)
                    {
                        // In testing mode only series flagged 1 are editable; any other value is
                        // view-only there.
                        return ((ReagentSerie)obj).IsTestSerie == 1;
                    }
                    return true;
                }
            }
            catch (Exception ex) { new UnknownException(ex); }
            return false;
        }

        /// <summary>
        /// На тему возможности добавления серии к методике.
        /// </summary>
        /// <param name="obj">Методика, к которой добавляется серия.</param>
        /// <returns>Возможна ли операция добавления.</returns>
        protected override bool OnAddCanExecute(object obj)
        {
            try
            {
                // A missing or non-methodic argument yields false, so adding is only possible with
                // a methodic selected.
                Methodic m = obj as Methodic;
                if (m != null)
                {
                    if (isInTestingMode) return true;

                    //  Статус  «Утверждено» или «На пересмотре» или «Модернизировано»
                    if (m.Status == (int)E_MethodicStatus.AllowedToUse || m.Status==3 || m.Status == (int)E_MethodicStatus.Repair) return true;
                }
            }
            catch (Exception ex) { new UnknownException(ex); }
            return false;
        }

        /// <summary>
        /// На тему добавление новой серии.
        /// </summary>
        /// <param name="obj">Методика к которой добавляется серия.</param>
        protected override void OnAddExecute(object obj)
        {
            try
            {
                // The new series is bound to the given methodic and flagged 1 or 0 by mode, so it
                // reappears in the list that created it. A non-methodic argument makes the cast
                // throw and is handled by the catch.
                var serie = new ReagentSerie
                    {
                        IdMethodic = ((Methodic)obj).Id,
                        IsTestSerie = isInTestingMode ? 1:0
                    };

                // The unsaved series is passed to the base editing flow, which calls
                // InitializeEdit with it.
                Edit(serie);
            }
            catch (Exception ex) { new UnknownException(ex); }
        }

        /// <summary>
        ///Коллекция методик
        /// </summary>
        public VirtualizingCollection<Methodic> Methodics
        {
            get { return methodics; }
        }

        /// <summary>
        /// Exposes the mode flag for binding; it cannot change after construction.
        /// </summary>
        public bool IsInTestingMode
        {
            get { return isInTestingMode; }
        }






        /// <summary>
        /// Можно ли удалить выбранные серии
        /// </summary>
        /// <param name="obj">Выбранные серии</param>
        /// <returns>Разрешение выполнения комманды</returns>
        protected override bool OnRemoveCanExecute(object obj)
        {
            try
            {
                // Any enumerable passes, including an empty one; a null or non-enumerable argument
                // leads to false.
                if (obj != null && obj is System.Collections.IEnumerable)
                {
                    var methodics = obj as System.Collections.IEnumerable;
                    if (isInTestingMode)
                    {
                        // In testing mode one test series anywhere in the selection is enough to
                        // enable the command, e.g. a selection of one test and two normal series
                        // returns true; RemoveRecords then skips the two normal ones.
                        foreach (object methodic in methodics)
                        {
                            var serie = methodic as ReagentSerie;
                            if (serie != null && serie.IsTestSerie == 1)
                                return true;
                        }
                        return false;
                    }

                    // Outside testing mode the items are not checked at all.
                    return true;
                }
            }
            catch (Exception ex) { new UnknownException(ex); }
            return false;
        }

        /// <summary>
        /// Удаление серий вместе с их значениями
        /// </summary>
        /// <param name="recordsToRemove">Серии для удаления</param>
        protected override void RemoveRecords(List<ReagentSerie> recordsToRemove)
        {
            foreach (ReagentSerie serie in recordsToRemove)
            {
                // This mirrors OnRemoveCanExecute: outside testing mode every series is deleted;
                // in testing mode null or non-test entries are skipped.
                if (!isInTestingMode || (isInTestingMode && serie != null && serie.IsTestSerie == 1))
                {
                    // Values are deleted before their series, first one by one from the loaded
                    // collection, then by a bulk delete on IdSerie that also catches rows of that
                    // series not present in the collection.
                    foreach (SerieValue sv in serie.SerieValues)
                        sv.Delete();

                    // Runs through the shared static provider rather than through the entities.
                    new Delete<SerieValue>(provider)
                        .Where(o => o.IdSerie == serie.Id)
                        .Execute();

                    serie.Delete();
                }
            }
        }

        /// <summary>
        /// Событие при удалении
        /// </summary>
        /// <param name="obj">Серии для удаления</param>
        protected override void OnRemoveExecute(object obj)
        {
            try
            {
                // The base call drives the removal, which ends in RemoveRecords; its exceptions
                // are handled here instead of reaching the command caller.
                base.OnRemoveExecute(obj);
            }
            catch (Exception ex) { new UnknownException(ex); }
        }


        /// <summary>
        /// Выбранная методика
        /// </summary>
        public Methodic SelectedMethodic
        {
            get { return selectedMethodic; }
            set
            {
                selectedMethodic = value;
                if (selectedMethodic != null)
                {
                    // The id is cached separately because the records filter compares against a
                    // plain long rather than the entity.
                    selectedMethodicId = SelectedMethodic.Id;
                }
                else
                {
                    // -1 marks the absence of a selection, so the normal-mode filter is then
                    // compared against -1.
                    selectedMethodicId = -1;
                }
                records.Refresh();
            }
        }


        #region Печать

        /// <summary>
        /// Можно ли выводить документ (Напечатать занруски штрихкодом)
        /// </summary>
        /// <returns>Можно ли выводить документ (Напечатать занруски штрихкодом)</returns>
        public bool CanPrintSerieDoc()
        {
            // Only the selection is checked; the printing methods below read SelectedSerie and its
            // Methodic without null checks of their own.
            return SelectedSerie != null;
        }

        /// <summary>
        /// Получает или задает выбранную серию.
        /// </summary>
        public ReagentSerie SelectedSerie
        {
            get;
            set;
        }

        /// <summary>
        /// Напечатать занруски штрихкодом
        /// </summary>
        public void PrintSerieDoc()
        {
            try
            {
                // The first pair is the heading row of the parameter table.
                List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>()
                                                                {new KeyValuePair<string, string>("Параметр", "Значение")};

                // One slot per series value plus three for expiry date, series code and methodic
                // id; for example two values give length 5, with indices 0 and 1 for the values
                // and 2, 3, 4 for the trailing fields.
                BarcodeValue[] barcodeValues = new BarcodeValue[SelectedSerie.SerieValues.Count() + 3];
                int i = 0;
                foreach (SerieValue serieValue in SelectedSerie.SerieValues)
                {
                    // Values are stored as strings and parsed as doubles here; a non-numeric value
                    // throws and ends in the printing error message.
                    barcodeValues[i++] = new BarcodeValue(Double.Parse(serieValue.Value));

                    // The parameter name comes from the first name field when the main language is
                    // Russian, otherwise from the second.
                    values.Add(new KeyValuePair<string, string>(LocalizationControls.MainLanguage ==
                                                                            ControlLibrary.SpecialControls
                                                                                .E_VisibleLanguage.LanguageRu
                                                                                                        ? serieValue.ConfParam.Name1
                                                                                                        : serieValue.ConfParam.Name2, serieValue.Value));
                }

                barcodeValues[i++] = new BarcodeValue(SelectedSerie.DateBefore);
                barcodeValues[i++] = new BarcodeValue(SelectedSerie.Serie);
                // The last slot takes the methodic id tagged with the reagent-series system type;
                // i is not advanced after it because the array is then full.
                barcodeValues[i] = new BarcodeValue(SelectedSerie.IdMethodic, MethodicDescriptionLib.Enums.BarcodeValueSystemType.ReagentSerie);



                List<string> barcodes = new List<string>();
                // Each generated barcode contributes two consecutive list entries, its Code128
                // encoding followed by its plain text, so the list is twice as long as the
                // generated set.
                foreach (string barcode in barcodeConf.GenerateBarcodesAlt(barcodeValues))
                {
                    barcodes.Add(Code128.Encode(barcode));
                    barcodes.Add(barcode);
                }

                printBarcodes.WordPrints print = new printBarcodes.WordPrints();
                var header = new List<KeyValuePair<string, string>>()
                                 {
                                     new KeyValuePair<string, string>("Серия: ", SelectedSerie.Serie),
                                     new KeyValuePair<string, string>("Срок годности до: ", SelectedSerie.DateBefore.ToShortDateString()),
                                     new KeyValuePair<string, string>("Методика: ", LocalizationControls.MainLanguage ==
                                                                            ControlLibrary.SpecialControls
                                                                                .E_VisibleLanguage.LanguageRu
                                                                                                        ? SelectedSerie.Methodic.Name1
                                                                                                        : SelectedSerie.Methodic.Name2)
                                 };

                // The device row is added only when the methodic has a component group that has an
                // analysis template.
                if (SelectedSerie.Methodic.MethodicCmptGroup != null && SelectedSerie.Methodic.MethodicCmptGroup.AnalisysTemplate != null)
                {
                    header.Add(new KeyValuePair<string, string>("Прибор: ", SelectedSerie.Methodic.MethodicCmptGroup.AnalisysTemplate.DeviceModelName));
                }

                print.PrintBarcodes(header, values, barcodes, "Параметры:", "Штрих-коды:");
            }
            catch (Exception)
            {
                // Any failure while building or printing is reported with a single generic message
                // and not rethrown.
                MessageBox.Show("Произошла ошибка при печати штрих-кодов");
            }
        }


        public void PrintSerieTubeBarcodes(int count)
        {
            try
            {
                // One label per reagent of the series' methodic, keyed "Name1#Designation#Serie"
                // with Name1 as caption; two reagents producing the same key make ToDictionary
                // throw.
                List<KeyValuePair<string, string>> reagentBarcodes = SelectedSerie.Methodic.Reagents.ToDictionary(o => string.Format("{0}#{1}#{2}", o.Name1, o.Designation, SelectedSerie.Serie), o => o.Name1).ToList();

                Epl2Printer.Epl2LanguagePrinter printer = new Epl2Printer.Epl2LanguagePrinter();
                // The printer name comes from the configuration set in the constructor.
                printer.Initialize(barcodeConf.BarcodePrinter);

                // The whole reagent set is printed count times in a row: count 2 with three
                // reagents prints six labels, all three once and then all three again. A count of
                // zero or less prints nothing.
                for (int i = 0; i < count; i++)
                {
                    foreach (KeyValuePair<string, string> reagentBarcode in reagentBarcodes)
                    {
                        var labelBuilder = printer.CreateLabelBuilder();
                        labelBuilder.BarcodeElement(reagentBarcode.Key).AtCenter().TextElement(reagentBarcode.Value).AtNextLine();

                        printer.Print(labelBuilder);
                    }
                }
            }
            catch (Exception)
            {   
                // Unlike PrintSerieDoc, failures here propagate to the caller.
                throw;
            }
        }



        #endregion

        /// <summary>
        /// Провайдер данных базы
        /// </summary>
        private static readonly IDataProvider provider = new MethodicConstructorDB().Provider;
    }
}

/*
 * Edits a reagent series together with its methodic's per-series parameter values. Initialize
 * fills ConfParamValues with the stored values, adds empty entries for flagged parameters that
 * have none, and remembers DateBefore. Saving checks name uniqueness within the methodic, empty
 * values, magnitude and name length, then test-generates barcodes through barcodeConf. Only if all
 * of these pass are the record and then each value saved. SaveAs turns the form into a new unsaved
 * series whose values are marked new, so the next save inserts copies.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DataAccess.Entities;
using MethodicCreationLib.BaseViewModels;
using MethodicCreationLib.View;
using Utilities.MVVM;
using Wintellect.PowerCollections;
using ControlLibrary.Popups.MessageBox;
using DataAccess.Enums;
using CommonLib;
using ControlLibrary.SpecialControls;
using MethodicDescriptionLib.Publication;
using MethodicDescriptionLib.Enums;
using System.Linq.Expressions;

namespace MethodicCreationLib.ViewModel
{
    public class vmReagentSerieEdit : vmEditRecordBase<ReagentSerie, viewReagentSerieEdit>
    {
        /// <summary>
        /// Readonly so that bindings keep one instance; Initialize clears and refills it instead of
        /// replacing it.
        /// </summary>
        private readonly ObservableCollection<SerieValue> confParamValues = new ObservableCollection<SerieValue>();
        /// <summary>
        /// Old Date value if we need to change date. Method can be used to change validity date only.
        /// </summary>
        public DateTime OldDate { get; set; }

        public ObservableCollection<SerieValue> ConfParamValues
        {
            get { return confParamValues; }
        }

        /// <summary>
        /// Example: parameters 1, 2 and 3 are flagged IsSerieValue and values are stored for 1 and
        /// 3; the list then holds stored 1, stored 3 and a blank entry for 2.
        /// </summary>
        public override void Initialize(ReagentSerie record, string recordName)
        {
            try {
                base.Initialize(record, recordName);
                DisplayName = string.IsNullOrEmpty(record.Serie) ? "Новая серия" : string.Format("Серия \"{0}\"", record.Serie);
                // Clearing keeps a repeated Initialize call from appending to the previous
                // record's values.
                confParamValues.Clear();
                if (record.IsNew()) {
                    record.DateBefore = DateTime.Now;
                    foreach (var cp in record.Methodic.ConfigurableParameters) {
                        if (cp.IsSerieValue == 1) {
                            var v = new SerieValue { IdConfParam = cp.Id, Value = "" };
                            confParamValues.Add(v);
                        }
                    }
                } else {
                    // Holds the parameter ids that already have a stored value, so that duplicates
                    // are not added below.
                    Set<long> hashset = new Set<long>();
                    foreach (var sv in record.SerieValues) {
                        confParamValues.Add(sv);
                        hashset.Add(sv.IdConfParam);
                    }
                    foreach (var cp in record.Methodic.ConfigurableParameters) {
                        if (cp.IsSerieValue == 1 && !hashset.Contains(cp.Id)) {
                            var v = new SerieValue { IdConfParam = cp.Id, Value = "" };
                            confParamValues.Add(v);
                        }
                    }
                }
                // Taken after the new-record default, so OldDate equals the date shown when
                // editing starts.
                OldDate = record.DateBefore;
            } catch(Exception e) {
                // On failure, initialization stops at that point and the value list may be only
                // partly filled.
                new UnknownException(e);
            }
        }

        #region Commands

        protected override bool OnSaveCanExecute(object rs)
        {
            // Saving stays disabled until a series name is entered.
            return (record != null) && (!String.IsNullOrEmpty(record.Serie));
        }
        internal BarcodeConfiguration barcodeConf { get; set; }
        protected override void OnSaveExecute(object obj)
        {
            try {
                if(record != null) {
                    Double val;
                    try {
                        // Uniqueness applies per methodic: the same name under a different
                        // IdMethodic is allowed, and the record's own Id is excluded.
                        if(ReagentSerie.SingleOrDefault(s => s.Id != record.Id && s.Serie == record.Serie && s.IdMethodic==record.IdMethodic) != null) {
                            MessageDialog.ShowWarning(string.Format("Серия с наименованием \"{0}\" уже существует. Задайте другое наименование серии.", record.Serie), "Сохранение серии");
                            return;
                        }
                        foreach (var i in this.confParamValues) {
                            if (string.IsNullOrEmpty(i.Value)) {
                                MessageDialog.ShowWarning(string.Format("Задайте значение параметра \"{0}\".", LocalizationControls.MainLanguage == E_VisibleLanguage.LanguageRu ? i.ConfParam.Name1 : i.ConfParam.Name2), "Сохранение серии");
                                return;
                            }
                            // Values that are not numeric skip this check, but double.Parse below
                            // throws for them, and the catch reports it as a barcode error.
                            if (Double.TryParse(i.Value, out val)) {
                                // Rejects values above 10^9. For example, 2,000,000,000 gives
                                // about 9.3 and is refused, while exactly 1,000,000,000 gives 9
                                // and passes. Zero or negative values produce -Infinity or NaN, so
                                // the comparison is false.
                                if (Math.Log10(val) > 9) {
                                    MessageDialog.ShowWarning(string.Format("Слишком большое значение параметра \"{0}\". Количество значимых цифр не должно превышать {1}.", LocalizationControls.MainLanguage == E_VisibleLanguage.LanguageRu ? i.ConfParam.Name1 : i.ConfParam.Name2, 9), "Сохранение серии");
                                    return;
                                }
                            }
                        }
                        // Checked after the parameter loop, so parameter problems are reported
                        // first.
                        if(this.Record.Serie.Length > 10) {
                            MessageDialog.ShowWarning(string.Format("Слишком длинное наименование серии. Количество знаков не должно превышать {0}.", 10), "Сохранение серии");
                            return;
                        }

                        //generate barcodes to check
                        var values = new BarcodeValue[ConfParamValues.Count() + 3];
                        Int32 cnt = 0;
                        foreach(var v in this.ConfParamValues) {
                            values[cnt++] = new BarcodeValue(double.Parse(v.Value));
                        }
                        values[cnt++] = new BarcodeValue(DateTime.Today);
                        values[cnt++] = new BarcodeValue(record.Serie);
                        values[cnt] = new BarcodeValue(1, BarcodeValueSystemType.LASystemVersionNumber);
                        String res = String.Empty;
                        // Enumerating forces every barcode to be generated, so any generation
                        // error is raised inside this try; only the last string is kept.
                        foreach(var ss in this.barcodeConf.GenerateBarcodesAlt(values)) {
                            res = ss;
                        }
                    } catch (Exception e) {
                        // Two known English messages are replaced with localized text; any other
                        // message is shown unchanged.
                        String msg = e.Message.Replace("name is too long", "Слишком длинное название серии.").Replace("number is too long", "Слишком много значимых цифр(от 1-9) в числе.");
                        MessageBox.Show(string.Format("Для введенных значений невозможно сгенерировать штрих-код. ({0})", msg));
                        return;
                    }
                    // The values are saved after the record, each taking the record's Id as
                    // IdSerie.
                    base.OnSaveExecute(record);
                    foreach (var i in this.confParamValues) {
                        i.IdSerie = record.Id;
                        i.Save();
                    }
                }
            } catch (Exception e) {
                new UnknownException(e);
            }
        }

        public ObjectRelayCommand SaveAsCommand
        {
            get { return new ObjectRelayCommand(OnSaveAsExecute, OnSaveAsCanExecute); }
        }
        /// <summary>
        /// The copy keeps the dates, the methodic and the test flag but not Serie, so Save stays
        /// disabled until a new name is typed. The values lose their Id and IdSerie and are flagged
        /// new so that they are inserted for the copy.
        /// </summary>
        protected void OnSaveAsExecute(object obj)
        {
            MessageDialog.ShowInfo("Задайте новое наименование для серии и нажмите кнопку \"Сохранить\".");
            record = new ReagentSerie() { DateBefore = record.DateBefore, DateRegistered = record.DateRegistered, Methodic = record.Methodic, IsTestSerie = record.IsTestSerie };
            foreach (var i in this.confParamValues) {
                i.Id = 0;
                i.IdSerie = 0;
                i.SetIsNew(true);
            }
            // Tells the view that Record now refers to a different object.
            OnPropertyChanged("Record");
        }

        protected bool OnSaveAsCanExecute(object obj)
        {
            // Only a series that has already been saved can be copied.
            return (record != null) && (!record.IsNew());
        }
        #endregion
    }
}

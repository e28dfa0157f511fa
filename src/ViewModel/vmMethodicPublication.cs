/*
 * View model for the methodic publication workspace. It exposes three virtualized lists filled by
 * item providers and a set of commands that act on the items selected in the view. The status
 * commands send selected methodics through changeStatus, which saves each one and refreshes the
 * methodics list. Removal asks before deleting methodics that have reagent series. Package
 * building exports every methodic with status Publish, AllowedToUse or Archive. It deletes the
 * package file if any export fails and otherwise promotes exported Publish methodics to
 * AllowedToUse. Each command property builds a new command object on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.MVVM;
using Utilities.DataVirtualization;
using DataAccess.Entities;
using DataAccess.Managers;
using DataAccess.Providers;
using System.IO;
using MethodicCreationLib.View;
using MethodicDescriptionLib;

namespace MethodicCreationLib.ViewModel
{
    /// <summary>
    /// Предоставляет ViewModel  для ведения методик
    /// </summary>
    public class vmMethodicPublication : MultiViewWorkspace<viewMethodicPublication>
    {
        #region Fields (3)

        /// <summary>
        /// Методики доступные к публикации
        /// </summary>
        private readonly VirtualizingCollection<DataAccess.Entities.Methodic> allmethodics =
            new VirtualizingCollection<Methodic>(new MethodicsForPublicationItemsProvider());

        /// <summary>
        /// Группы методик
        /// </summary>
        private readonly VirtualizingCollection<DataAccess.Entities.MethodicGroup> methodicGroups =
            new VirtualizingCollection<MethodicGroup>(new ItemsProvider<MethodicGroup>());

        /// <summary>
        /// Материалы методик
        /// </summary>
        private readonly VirtualizingCollection<DataAccess.Entities.MethodicCmptGroup> methodicCmptGroup =
            new VirtualizingCollection<MethodicCmptGroup>(new ItemsProvider<MethodicCmptGroup>());

        #endregion Fields

        /// <summary>
        /// The same collection instance is kept for the view model's lifetime; commands refresh it
        /// in place rather than replacing it.
        /// </summary>
        public VirtualizingCollection<DataAccess.Entities.Methodic> Methodics { get { return allmethodics; } }

        public VirtualizingCollection<DataAccess.Entities.MethodicGroup> MethodicGroups { get { return methodicGroups; } }

        public VirtualizingCollection<DataAccess.Entities.MethodicCmptGroup> MethodicCmptGroup { get { return methodicCmptGroup; } }

        #region Constructors (1)

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="vmMethodicPublication" />.
        /// </summary>
        public vmMethodicPublication()
        {
            DisplayName = "Публикация методик";
        }

        #endregion Constructors

        #region Properties (5)

        /// <summary>
        /// Gets the export methodic command.
        /// </summary>
        public RelayCommand<IEnumerable> ExportMethodicCommand
        {
            // Binds the selection to the export handler; the predicate enables the command only
            // for a non-empty selection.
            get { return new RelayCommand<IEnumerable>(OnExportMethodicCommand, OnCanExportMethodicCommand); }
        }

        /// <summary>
        /// A predicate to determine if the ExportMethodicCommand can execute.
        /// </summary>
        /// <param name="o">An object used by the predicate. If it is null, it always returns false.</param>
        /// <returns>True if the collection is not empty, otherwise false.</returns>
        private static bool OnCanExportMethodicCommand(IEnumerable o)
        {
            // Any() stops at the first element. An empty selection gives false, and any single
            // item gives true.
            if (o != null)
                return o.Cast<object>().Any();
            return false;
        }

        /// <summary>
        /// выполняет экспорт методик
        /// </summary>
        /// <param name="methodicsToExport">методики для экспорта</param>
        private static void OnExportMethodicCommand(IEnumerable methodicsToExport)
        {
            // Elements are cast directly to Methodic, so the selection must contain only Methodic
            // objects.
            List<DataAccess.Entities.Methodic> methodics = new List<Methodic>();
            foreach (var oMethodic in methodicsToExport)
            {
                // This relies on the numeric order of the status enum: any methodic whose Status
                // is below Analysing is left out of the export without notice.
                if (((DataAccess.Entities.Methodic)oMethodic).Status < (int)E_MethodicStatus.Analysing)
                    continue;
                methodics.Add((DataAccess.Entities.Methodic)oMethodic);
            }

            List<Methodic> exportedMethodics;
            Dictionary<Methodic, Exception> errors;
            string exportPackageFile;

            // The success message depends only on the return value; the errors dictionary is
            // checked separately afterwards, so both messages can appear.
            if (MethodicCreationLib.MethodicExchange.MethodicPackageExport.ExportMethodics
                    (methodics,
                     true,
                     out exportedMethodics,
                     out errors,
                     out exportPackageFile,
                     true))
            {
                System.Windows.MessageBox.Show
                    ("Выбранные методики успешно экспортированы",
                     "Экспорт",
                     System.Windows.MessageBoxButton.OK,
                     System.Windows.MessageBoxImage.Information);
            }

            // One line is added per failed methodic, showing the key's text and the exception
            // message. For example, two failures give the header plus two lines.
            if (errors.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder("При экспорте методик произошли ошибки:");
                foreach (var error in errors)
                {
                    stringBuilder.AppendLine().AppendFormat("{0} - \"{1}\"", error.Key, error.Value.Message);
                }

                System.Windows.MessageBox.Show
                    (stringBuilder.ToString(), "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Команда для импорта методик
        /// </summary>
        public ObjectRelayCommand ImportMethodicCommand
        {
            // Built with only an execute handler; no can-execute predicate is passed.
            get { return new ObjectRelayCommand(OnImportMethodicExecute); }
        }

        /// <summary>
        /// Обработчик команды для импорта методик
        /// </summary>
        /// <param name="obj"></param>
        protected void OnImportMethodicExecute(object obj)
        {
            try
            {
                // Imported methodics are given the Analysing status. The success message appears
                // only when the import returns true.
                if (MethodicCreationLib.MethodicExchange.MethodicPackageImport.ImportMethodics(E_MethodicStatus.Analysing))
                {
                    System.Windows.MessageBox.Show("Методики успешно импортированы.");
                }
            }
            catch (Exception ex)
            {
                // The exception is passed to CommonLib.UnknownException, then the user also gets a
                // generic import error message.
                new CommonLib.UnknownException(ex);
                System.Windows.MessageBox.Show("При импорте методик произошли ошибки.");
            }
            finally
            {
                // Runs whether the import succeeded, returned false or threw, so the list always
                // reflects the database afterwards.
                allmethodics.Refresh();
            }
        }

        /// <summary>
        /// Команда для удаления всех выбранных в списке несоиспользованных средств измерения методик.
        /// </summary>
        public RelayCommand<IEnumerable> RemoveMethodicCommand
        {
            get { return new RelayCommand<IEnumerable>(OnRemoveMethodicExecute, OnRemoveMethodicCanExecute); }
        }

        /// <summary>
        /// обработчик команды для удаления всех выбранных в списке несоиспользованных средств измерения методик.
        /// </summary>
        protected void OnRemoveMethodicExecute(IEnumerable methodicsToRemove)
        {
            // Any answer other than Yes returns before a single methodic is touched.
            if (System.Windows.MessageBox.Show
                    ("Вы уверены, что хотите удалить выбранные методики?", "Внимание", System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }

            // These two flags carry a YesToAll or NoToAll answer across loop iterations, so later
            // methodics that have series are not asked about again.
            bool answerToAll = false;
            bool rejectToAll = false;

            // One provider serves every series-count query in the loop below.
            SubSonic.DataProviders.IDataProvider provider = new MethodicConstructorDB().Provider;

            foreach (var oMethodic in methodicsToRemove)
            {
                // Items that are not Methodic are skipped instead of causing an error.
                DataAccess.Entities.Methodic methodicInstance = oMethodic as Methodic;
                if (methodicInstance == null)
                    continue;

                // проверяем серии
                Int64 seriesCount = (new SubSonic.Query.Select(provider, "Count(*)")).From<ReagentSerie>().Where<ReagentSerie>(o => o.IdMethodic == methodicInstance.Id).ExecuteScalar<Int64>();

                // Set only from a YesTo answer for the current methodic, and reset on each
                // iteration.
                bool del = false;

                // The question is shown only when series exist and no blanket answer has been
                // given yet.
                if (seriesCount > 0 && !answerToAll && !rejectToAll)
                {
                    ControlLibrary.Popups.MessageBox.MessageDialogResult result = ControlLibrary.Popups.MessageBox.MessageDialog.AskQuestion(String.Format("Для методики {0} зарегистрированы серии реагентов. При удалении методики серии будут также удалены. Удалить ее?", methodicInstance.Name1), ControlLibrary.Popups.MessageBox.MessageDialogButton.YesTo | ControlLibrary.Popups.MessageBox.MessageDialogButton.YesToAll | ControlLibrary.Popups.MessageBox.MessageDialogButton.NoTo | ControlLibrary.Popups.MessageBox.MessageDialogButton.NoToAll);

                    answerToAll = result == ControlLibrary.Popups.MessageBox.MessageDialogResult.YesToAll;
                    rejectToAll = result == ControlLibrary.Popups.MessageBox.MessageDialogResult.NoToAll;

                    del = result == ControlLibrary.Popups.MessageBox.MessageDialogResult.YesTo;
                }

                // A methodic is removed if it has no series, if YesToAll was chosen earlier, or if
                // YesTo was chosen now. For example, three methodics with series answered YesTo
                // and then NoToAll: the first is removed, while the second and third are kept, and
                // the third is never asked about.
                if (seriesCount == 0 || answerToAll || del)
                {
                    MethodicManager.Remove(methodicInstance);
                }
            }

            allmethodics.Refresh();
            // Raises change notification for Methodics after the refresh, so bindings reread the
            // list.
            OnPropertyChanged<vmMethodicPublication>(o => o.Methodics);
        }

        /// <summary>
        /// предикат команды для удаления методик
        /// </summary>
        protected bool OnRemoveMethodicCanExecute(IEnumerable methodicsToRemove)
        {
            // Any non-null selection enables the command, including an empty one; an empty
            // selection then only shows the confirmation.
            return (methodicsToRemove != null);
        }

        /// <summary>
        /// Команда  для публицикации методики
        /// </summary>
        public RelayCommand<IEnumerable> MakeMethodicStatusPublicateCommand
        {
            get { return new RelayCommand<IEnumerable>(OnMakeMethodicStatusPublicateExecute, OnMakeMethodicStatusPublicateCanExecute); }
        }

        /// <summary>
        /// выполнение публицикации методики
        /// </summary>
        protected void OnMakeMethodicStatusPublicateExecute(IEnumerable methodics)
        {
            // changeStatus skips methodics in Repair when the target is Publish.
            changeStatus(methodics, E_MethodicStatus.Publish);
        }

        /// <summary>
        /// предикат команды для публицикации методики
        /// </summary>
        protected bool OnMakeMethodicStatusPublicateCanExecute(IEnumerable methodics)
        {
            // Returns true as soon as one selected methodic is outside Analysing, Repair and
            // Archive. For example, a selection of one Analysing and one Publish methodic gives
            // true because of the second. An empty selection gives false.
            if (methodics == null) return false;
            foreach (Methodic oMethodic in methodics)
            {
                if (oMethodic.Status != (int)E_MethodicStatus.Analysing &&
                    oMethodic.Status != (int)E_MethodicStatus.Repair &&
                    oMethodic.Status != (int)E_MethodicStatus.Archive)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Команда для анализа состояния методики "на рассмотрении"
        /// </summary>
        public RelayCommand<IEnumerable> MakeMethodicStatusAnalysingCommand
        {
            get { return new RelayCommand<IEnumerable>(OnMakeMethodicStatusAnalysingExecute, OnMakeMethodicStatusAnalysingCanExecute); }
        }

        /// <summary>
        /// метод смены статуса методики
        /// </summary>
        private void changeStatus(IEnumerable methodics, E_MethodicStatus status)
        {
            // Each element is cast to Methodic by the foreach. Nulls are skipped, and each
            // methodic is saved separately with a local timestamp.
            foreach(Methodic m in methodics)
            {
                if (m != null)
                {
                    // A Publish request leaves methodics in Repair unchanged, even when they are
                    // selected.
                    if (status == E_MethodicStatus.Publish && m.Status == (int)E_MethodicStatus.Repair)
                        continue;

                    m.Status = (int)status;
                    m.LastStatusChangeDate = DateTime.Now;
                    m.Save();
                }
            }

            // Refreshed once after all saves, not after each methodic.
            allmethodics.Refresh();
        }

        /// <summary>
        /// обработчик команды для анализа состояния методики
        /// </summary>
        protected void OnMakeMethodicStatusAnalysingExecute(IEnumerable methodics)
        {
            changeStatus(methodics, E_MethodicStatus.Analysing);
        }

        /// <summary>
        /// предикат команды для анализа состояния методики
        /// </summary>
        protected bool OnMakeMethodicStatusAnalysingCanExecute(IEnumerable methodics)
        {
            // Returns true when at least one selected methodic is outside Publish, Repair and
            // Archive; otherwise, or for an empty selection, it returns false.
            if (methodics == null) return false;
            foreach (Methodic oMethodic in methodics)
            {
                if (oMethodic.Status != (int)E_MethodicStatus.Publish &&
                    oMethodic.Status != (int)E_MethodicStatus.Repair &&
                    oMethodic.Status != (int)E_MethodicStatus.Archive)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Команда для присвоения методике статуса "Ремонт".
        /// </summary>
        public RelayCommand<IEnumerable> MakeMethodicStatusRepairCommand
        {
            get { return new RelayCommand<IEnumerable>(OnMakeMethodicStatusRepairExecute, OnMakeMethodicStatusRepairCanExecute); }
        }

        /// <summary>
        /// обработчик команды для присвоения методике статуса "Ремонт".
        /// </summary>
        protected void OnMakeMethodicStatusRepairExecute(IEnumerable methodics)
        {
            changeStatus(methodics, E_MethodicStatus.Repair);
        }

        /// <summary>
        /// предикат команды для присвоения методике статуса "Ремонт".
        /// </summary>
        protected bool OnMakeMethodicStatusRepairCanExecute(IEnumerable methodics)
        {
            // Returns true when at least one selected methodic is outside Analysing, Publish and
            // AllowedToUse, such as one in Archive.
            if (methodics == null) return false;
            foreach (Methodic oMethodic in methodics)
            {
                if (oMethodic.Status != (int)E_MethodicStatus.Analysing &&
                    oMethodic.Status != (int)E_MethodicStatus.Publish &&
                    oMethodic.Status != (int)E_MethodicStatus.AllowedToUse)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Команда для перемещения методик в статус "Архив"
        /// </summary>
        public RelayCommand<IEnumerable> MakeMethodicStatusArchiveCommand
        {
            get { return new RelayCommand<IEnumerable>(OnMakeMethodicStatusArchiveExecute, OnMakeMethodicStatusArchiveCanExecute); }
        }

        /// <summary>
        /// обработчик команды для перемещения методик в статус "Архив"
        /// </summary>
        protected void OnMakeMethodicStatusArchiveExecute(IEnumerable methodics)
        {
            // перемещать в архив можно только публикуемые методики
            changeStatus(methodics.OfType<Methodic>().Where(m => m.Status == (int)E_MethodicStatus.AllowedToUse), E_MethodicStatus.Archive);
        }

        /// <summary>
        /// предикат команды для перемещения методик в статус "Архив"
        /// </summary>
        protected bool OnMakeMethodicStatusArchiveCanExecute(IEnumerable methodics)
        {
            // Enables the command only when at least one selected methodic is AllowedToUse, which
            // matches the filter the execute handler applies, so other selected methodics are
            // ignored.
            if (methodics == null) return false;
            foreach (Methodic oMethodic in methodics)
            {
                if (oMethodic.Status == (int)E_MethodicStatus.AllowedToUse)
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Команда для формирования пакета методик.
        /// </summary>
        public ObjectRelayCommand MakeMethodicPackageCommand
        {
            get { return new ObjectRelayCommand(OnMakeMethodicPackageExecute); }
        }

        /// <summary>
        /// обработчик команды для формирования пакета методик.
        /// </summary>
        protected void OnMakeMethodicPackageExecute(object obj)
        {
            // The command parameter is ignored; the package always covers the whole methodics
            // list, refreshed first so that it reads current statuses.
            CommonLib.ApplicationLogger.Log("vmMethodicPublication OnMakeMethodicPackageExecute() start");
            allmethodics.Refresh();
            List<DataAccess.Entities.Methodic> methodics = new List<Methodic>();
            foreach (DataAccess.Entities.Methodic oMethodic in allmethodics)
            {
                // A methodic is packaged when its status is Publish, AllowedToUse or Archive;
                // every other status is left out.
                if (oMethodic.Status == (int)E_MethodicStatus.Publish ||
                    oMethodic.Status == (int)E_MethodicStatus.AllowedToUse ||
                    oMethodic.Status == (int)E_MethodicStatus.Archive)
                {
                    methodics.Add(oMethodic);
                }
            }
            // With nothing to package, the user is told and no export is attempted.
            if(methodics.Count == 0)
            {
                System.Windows.MessageBox.Show("Нет ни одной методики со статусом \"Публиковать\" или \"На публикации\" или \"Архив\" ");
                return;
            }

            List<Methodic> exportedMethodics;
            Dictionary<Methodic, Exception> errors;
            string exportPackageFile;

            // The return value is ignored here; success is judged only from the errors dictionary.
            MethodicCreationLib.MethodicExchange.MethodicPackageExport.ExportMethodics
                    (methodics,
                     true,
                     out exportedMethodics,
                     out errors,
                     out exportPackageFile,
                     true);

            // A single failed methodic rejects the whole package: the file is deleted and no
            // status changes are made.
            if (errors.Count > 0)
            {
                StringBuilder stringBuilder = new StringBuilder("Пакет не был сформирован! При экспорте методик произошли ошибки:");
                stringBuilder.AppendLine();
                foreach (var error in errors)
                    stringBuilder.AppendLine().AppendFormat("{0} - \"{1}\"", error.Key, error.Value.Message);

                stringBuilder.AppendLine();
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("Необходимо исправить ошибки, либо исключить данные методики из пакета, присвоив им статус \"На рассмотрении\"");
                ControlLibrary.Popups.MessageBox.MessageDialog.ShowError(stringBuilder.ToString(), "Ошибка публикации");

                // File.Exists returns false for a null or empty path, so Delete runs only when a
                // file was actually written.
                if (File.Exists(exportPackageFile))
                    File.Delete(exportPackageFile);
            }
            else
            {
                // With no errors but nothing exported, this returns without a message and without
                // the final refresh.
                if (exportedMethodics.Count == 0)
                    return;

                // статус - на публикации -  выставляется только для тех методик, которые удалось успешно заэкспортировать
                foreach (var exportedMethodic in exportedMethodics)
                {
                    // Only Publish methodics move to AllowedToUse. Those already in AllowedToUse
                    // or Archive stay as they are. For example, a package of one Publish and one
                    // Archive methodic changes only the first.
                    if (exportedMethodic.Status == (int)E_MethodicStatus.Publish)
                    {
                        exportedMethodic.Status = (int)E_MethodicStatus.AllowedToUse;
                        exportedMethodic.Save();
                    }
                }

                System.Windows.MessageBox.Show
                    ("Пакет успешно сформирован",
                     "Экспорт",
                     System.Windows.MessageBoxButton.OK,
                     System.Windows.MessageBoxImage.Information);
            }

            CommonLib.ApplicationLogger.Log("vmMethodicPublication OnMakeMethodicPackageExecute() start refresh methodics");
            // Refreshes after the status saves so that the list shows the promoted statuses.
            allmethodics.Refresh();
            CommonLib.ApplicationLogger.Log("vmMethodicPublication OnMakeMethodicPackageExecute() end refresh methodics");
            OnPropertyChanged<vmMethodicPublication>(o => o.Methodics);
            CommonLib.ApplicationLogger.Log("vmMethodicPublication OnMakeMethodicPackageExecute() end");
        }
        
        #endregion Properties
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Entities
{
    /// <summary>
    /// Методика
    /// </summary>
    public class Methodic : Record<Methodic>
    {
        public string Name1 { get { return Get<string>(); } set { Set(value); } }
        public string Name2 { get { return Get<string>(); } set { Set(value); } }
        public int Status { get { return Get<int>(); } set { Set(value); } }
        public DateTime? LastStatusChangeDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public long IdMethodicGroup { get { return Get<long>(); } set { Set(value); } }
        public long IdMethodicCmptGroup { get { return Get<long>(); } set { Set(value); } }
        public long? IdResource { get { return Get<long?>(); } set { Set(value); } }
        public long? IdFilterFunction { get { return Get<long?>(); } set { Set(value); } }
        public long? IdSpecial { get { return Get<long?>(); } set { Set(value); } }

        public MethodicGroup MethodicGroup { get { return ById<MethodicGroup>(IdMethodicGroup); } }
        public MethodicCmptGroup MethodicCmptGroup { get { return ById<MethodicCmptGroup>(IdMethodicCmptGroup); } }
        /// <summary>Шаблон печати</summary>
        public Resource Resource { get { return ById<Resource>(IdResource); } }
        public FilterFunction FilterFunction { get { return ById<FilterFunction>(IdFilterFunction); } }
        public IList<ResultCalculationFunction> ResultCalculationFunctions { get { return ResultCalculationFunction.Find(o => o.IdMethodic == Id); } }
        public IList<ConfigurableParameter> ConfigurableParameters { get { return ConfigurableParameter.Find(o => o.IdMethodic == Id); } }
        public IList<Reagent> Reagents { get { return Reagent.Find(o => o.IdMethodic == Id); } }

        public override string ToString()
        {
            return Name1;
        }
    }

    /// <summary>
    /// Группа методик
    /// </summary>
    public class MethodicGroup : Record<MethodicGroup>
    {
        public string Name { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Группа совместимости методик
    /// </summary>
    public class MethodicCmptGroup : Record<MethodicCmptGroup>
    {
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public long? IdAnalisysTemplate { get { return Get<long?>(); } set { Set(value); } }

        public AnalisysTemplate AnalisysTemplate { get { return ById<AnalisysTemplate>(IdAnalisysTemplate); } }
    }

    /// <summary>
    /// Шаблон анализа прибора
    /// </summary>
    public class AnalisysTemplate : Record<AnalisysTemplate>
    {
        public string DeviceModelName { get { return Get<string>(); } set { Set(value); } }
        public long? IdResource { get { return Get<long?>(); } set { Set(value); } }

        public Resource Resource { get { return ById<Resource>(IdResource); } }
    }

    /// <summary>
    /// Файл, хранимый в базе
    /// </summary>
    public class Resource : Record<Resource>
    {
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public byte[] Data { get { return Get<byte[]>(); } set { Set(value); } }
    }

    /// <summary>
    /// Функция расчёта результата методики
    /// </summary>
    public class ResultCalculationFunction : Record<ResultCalculationFunction>
    {
        public long IdMethodic { get { return Get<long>(); } set { Set(value); } }
        public long? IdResource { get { return Get<long?>(); } set { Set(value); } }

        public Resource Resource { get { return ById<Resource>(IdResource); } }
    }

    /// <summary>
    /// Функция фильтрации
    /// </summary>
    public class FilterFunction : Record<FilterFunction>
    {
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string Description { get { return Get<string>(); } set { Set(value); } }
        public string ClassPath { get { return Get<string>(); } set { Set(value); } }
        public string DeviceModelName { get { return Get<string>(); } set { Set(value); } }
        public string ExePath { get { return Get<string>(); } set { Set(value); } }
        public long? IdResource { get { return Get<long?>(); } set { Set(value); } }

        public Resource Resource { get { return ById<Resource>(IdResource); } }
        public IList<FilterFunctionParameter> FilterFunctionParameters { get { return FilterFunctionParameter.Find(o => o.IdFilterFunction == Id); } }
    }

    /// <summary>
    /// Параметр функции фильтрации
    /// </summary>
    public class FilterFunctionParameter : Record<FilterFunctionParameter>
    {
        public long IdFilterFunction { get { return Get<long>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string Designation { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Биоматериал
    /// </summary>
    public class Biomaterial : Record<Biomaterial>
    {
        public string Name1 { get { return Get<string>(); } set { Set(value); } }
        public string Name2 { get { return Get<string>(); } set { Set(value); } }
        public string Designation { get { return Get<string>(); } set { Set(value); } }
        public int SystemType { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Биоматериал методики
    /// </summary>
    public class MethodicBiomaterial : Record<MethodicBiomaterial>
    {
        public long IdMethodic { get { return Get<long>(); } set { Set(value); } }
        public long IdBiomaterial { get { return Get<long>(); } set { Set(value); } }
    }

    /// <summary>
    /// Настраиваемый параметр методики
    /// </summary>
    public class ConfigurableParameter : Record<ConfigurableParameter>
    {
        public long IdMethodic { get { return Get<long>(); } set { Set(value); } }
        public string Name1 { get { return Get<string>(); } set { Set(value); } }
        public string Name2 { get { return Get<string>(); } set { Set(value); } }
        public int IsSerieValue { get { return Get<int>(); } set { Set(value); } }
    }

    /// <summary>
    /// Реагент методики
    /// </summary>
    public class Reagent : Record<Reagent>
    {
        public long IdMethodic { get { return Get<long>(); } set { Set(value); } }
        public string Name1 { get { return Get<string>(); } set { Set(value); } }
        public string Designation { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Серия набора реагентов
    /// </summary>
    public class ReagentSerie : Record<ReagentSerie>
    {
        public long IdMethodic { get { return Get<long>(); } set { Set(value); } }
        public string Serie { get { return Get<string>(); } set { Set(value); } }
        public DateTime DateBefore { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime? DateRegistered { get { return Get<DateTime?>(); } set { Set(value); } }
        public int IsTestSerie { get { return Get<int>(); } set { Set(value); } }

        public Methodic Methodic
        {
            get { return ById<Methodic>(IdMethodic); }
            set { IdMethodic = value.Id; }
        }
        public IList<SerieValue> SerieValues { get { return SerieValue.Find(o => o.IdSerie == Id); } }
    }

    /// <summary>
    /// Значение параметра в серии
    /// </summary>
    public class SerieValue : Record<SerieValue>
    {
        public long IdSerie { get { return Get<long>(); } set { Set(value); } }
        public long IdConfParam { get { return Get<long>(); } set { Set(value); } }
        public string Value { get { return Get<string>(); } set { Set(value); } }

        public ConfigurableParameter ConfParam { get { return ById<ConfigurableParameter>(IdConfParam); } }
    }

    /// <summary>
    /// Учётная запись пользователя
    /// </summary>
    public class User : Record<User>
    {
        public string Login { get { return Get<string>(); } set { Set(value); } }
        public string Password { get { return Get<string>(); } set { Set(value); } }
        public int UserSystem { get { return Get<int>(); } set { Set(value); } }

        public IList<UserMethodicGroup> UserMethodicGroups { get { return UserMethodicGroup.Find(o => o.IdUser == Id); } }
    }

    /// <summary>
    /// Группа методик разработчика
    /// </summary>
    public class UserMethodicGroup : Record<UserMethodicGroup>
    {
        public long IdUser { get { return Get<long>(); } set { Set(value); } }
        public long IdMethodicGroup { get { return Get<long>(); } set { Set(value); } }

        public MethodicGroup MethodicGroup { get { return ById<MethodicGroup>(IdMethodicGroup); } }
    }

    /// <summary>
    /// Уникальная методика: пароль развёртывания и её методики
    /// </summary>
    public class SpecialMethodic : Record<SpecialMethodic>
    {
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string DeployPassword { get { return Get<string>(); } set { Set(value); } }

        public IQueryable<Methodic> Methodics { get { return Methodic.Find(o => o.IdSpecial == Id).AsQueryable(); } }
    }

    /// <summary>
    /// Представление: методики с группой; IdSpecial = -1, если методика не уникальная
    /// </summary>
    public class notspecialmethodicsbygroup : Record<notspecialmethodicsbygroup>
    {
        public string Name1 { get { return Get<string>(); } set { Set(value); } }
        public string Name2 { get { return Get<string>(); } set { Set(value); } }
        public string GroupName { get { return Get<string>(); } set { Set(value); } }
        public long IdSpecial { get { return Get<long>(); } set { Set(value); } }
    }
}

using DataAccess.Entities;

namespace DataAccess.Managers
{
    public static class MethodicManager
    {
        /// <summary>
        /// Удаляет методику вместе с её сериями реагентов и их значениями, а также с её собственными записями.
        /// </summary>
        public static void Remove(Methodic methodic)
        {
            long id = methodic.Id;
            foreach (ReagentSerie serie in ReagentSerie.Find(o => o.IdMethodic == id))
            {
                long idSerie = serie.Id;
                SerieValue.Delete(o => o.IdSerie == idSerie);
                serie.Delete();
            }
            ConfigurableParameter.Delete(o => o.IdMethodic == id);
            Reagent.Delete(o => o.IdMethodic == id);
            ResultCalculationFunction.Delete(o => o.IdMethodic == id);
            MethodicBiomaterial.Delete(o => o.IdMethodic == id);
            methodic.Delete();
        }
    }
}

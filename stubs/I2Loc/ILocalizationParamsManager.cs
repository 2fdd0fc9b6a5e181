// Stand-in for I2 Localization (I2.Loc): the source of values for the {[NAME]} parameters of translations.
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        /// <summary>The value of the parameter, or null when this manager doesn't know it.</summary>
        string GetParameterValue(string paramName);
    }
}

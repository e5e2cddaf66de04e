/*
 * Binds the controls options popup: three invert toggles and two sensitivity levels, which step
 * with arrow buttons. Set reads the shared BoolVariable and IntVariable assets and writes their
 * current state into the progressors and button labels. It also installs a click callback on each
 * button. Every callback changes one variable, saves it through PlayerPrefsController, and then
 * calls Set again, so the labels and the progress bars redraw after each click. Sensitivity runs
 * from 1 to 30 and wraps around at both ends.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

public class ControlsOptionsPopupSetter : BasicPopupSetter
{
    [SerializeField] private BoolVariable isInvertXAxis;
    [SerializeField] private BoolVariable isInvertYAxis;
    [SerializeField] private BoolVariable isInvertMouseWheel;

    [SerializeField] private IntVariable xAxisSensitivityLevel;
    [SerializeField] private IntVariable yAxisSensitivityLevel;

    [SerializeField] private SaveItem invertXAxisButton;
    [SerializeField] private SaveItem invertYAxisButton;
    [SerializeField] private SaveItem invertMouseWheelButton;

    [SerializeField] private SaveItem x_sens_arrow_right_button;
    [SerializeField] private SaveItem x_sens_arrow_left_button;

    [SerializeField] private SaveItem y_sens_arrow_right_button;
    [SerializeField] private SaveItem y_sens_arrow_left_button;

    [SerializeField] private Doozy.Engine.Progress.Progressor xAxisSensitivityProgressor;
    [SerializeField] private Doozy.Engine.Progress.Progressor yAxisSensitivityProgressor;

    public void Set()
    {
        // Progressor values are fractions of the maximum level of 30, so level 15 gives 0.5 and
        // level 30 gives 1.
        xAxisSensitivityProgressor.SetValue(xAxisSensitivityLevel.Value / 30f);
        yAxisSensitivityProgressor.SetValue(yAxisSensitivityLevel.Value / 30f);

        // The label is the localized ON or OFF text, uppercased. The button is optional and
        // skipped when it is null.
        invertXAxisButton?.Set(string.Empty, isInvertXAxis.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isInvertXAxis.Value = !isInvertXAxis.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsInvertXAxisEnabledKey, isInvertXAxis.Value);

            // Calling Set again rebinds every button, so the ON/OFF label reflects the value that
            // was just toggled.
            Set();
        });

        invertYAxisButton?.Set(string.Empty, isInvertYAxis.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isInvertYAxis.Value = !isInvertYAxis.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsInvertYAxisEnabledKey, isInvertYAxis.Value);

            Set();
        });

        invertMouseWheelButton?.Set(string.Empty, isInvertMouseWheel.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isInvertMouseWheel.Value = !isInvertMouseWheel.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.isInvertMouseWheelEnabledKey, isInvertMouseWheel.Value);

            Set();
        });

        x_sens_arrow_left_button?.Set(string.Empty, string.Empty, () =>
        {
            // Stepping down from 1 gives 0, which wraps to 30.
            xAxisSensitivityLevel.Value -= 1;

            if (xAxisSensitivityLevel.Value < 1)
            {
                xAxisSensitivityLevel.Value = 30;
            }

            xAxisSensitivityProgressor.SetValue(xAxisSensitivityLevel.Value / 30f);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.X_AxisSensitivityKey, xAxisSensitivityLevel.Value);

            Set();
        });

        x_sens_arrow_right_button?.Set(string.Empty, string.Empty, () =>
        {
            // Stepping up from 30 gives 31, which wraps to 1.
            xAxisSensitivityLevel.Value += 1;

            if (xAxisSensitivityLevel.Value > 30)
            {
                xAxisSensitivityLevel.Value = 1;
            }

            // The progressor is set here and again by the Set call below. Either write alone
            // leaves it at the same value.
            xAxisSensitivityProgressor.SetValue(xAxisSensitivityLevel.Value / 30f);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.X_AxisSensitivityKey, xAxisSensitivityLevel.Value);

            Set();
        });

        y_sens_arrow_left_button?.Set(string.Empty, string.Empty, () =>
        {
            // The Y axis follows the same rule: below 1 it wraps to 30.
            yAxisSensitivityLevel.Value -= 1;

            if (yAxisSensitivityLevel.Value < 1)
            {
                yAxisSensitivityLevel.Value = 30;
            }

            yAxisSensitivityProgressor.SetValue(yAxisSensitivityLevel.Value / 30f);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.Y_AxisSensitivityKey, yAxisSensitivityLevel.Value);

            Set();
        });

        y_sens_arrow_right_button?.Set(string.Empty, string.Empty, () =>
        {
            // Above 30 the Y level wraps back to 1.
            yAxisSensitivityLevel.Value += 1;

            if (yAxisSensitivityLevel.Value > 30)
            {
                yAxisSensitivityLevel.Value = 1;
            }

            yAxisSensitivityProgressor.SetValue(yAxisSensitivityLevel.Value / 30f);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.Y_AxisSensitivityKey, yAxisSensitivityLevel.Value);

            Set();
        });

    }
}

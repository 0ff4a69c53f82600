/*
 * Exposes a Stage dependency property, defaulting to StageEm.Inactive, so a stage value can be
 * bound onto this control. The CLR property only wraps GetValue and SetValue.
 */
using Universal;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для StageControl.xaml
/// </summary>
public partial class StageControl : UserControl
{
    public StageControl()
    {
        InitializeComponent();
    }

    public StageEm Stage
    {
        get { return (StageEm)GetValue(StageProperty); }
        set { SetValue(StageProperty, value); }
    }

    public static readonly DependencyProperty StageProperty =
    DependencyProperty.Register("Stage",
                                typeof(StageEm),
                                typeof(StageControl),
                                new PropertyMetadata(StageEm.Inactive));
}

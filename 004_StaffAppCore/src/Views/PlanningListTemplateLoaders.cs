/*
 * Six nested loader classes, each of whose LoadDataTemplate returns the views of one PlanningList
 * template. Collapsed, DayNotStarted, DayRunning and GroupHeader dereference root, so root must be
 * set before they load. Expanded and Medium need no root. No loader reads parentValues.
 */
namespace StaffApp.Core.Views
{
    public partial class PlanningList
    {
        // The template loaders InitializeComponent hands to its templates; each builds the views of
        // one template from the builders in the other PlanningList files.

        private sealed class ExpandedTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            /// <summary>
            /// Expanded and Medium both call the same builder, so the two layouts get the same
            /// cell. Being called without root, CreatePlanningGridCell is a static member of
            /// PlanningList.
            /// </summary>
            internal object LoadDataTemplate() => CreatePlanningGridCell();
        }

        private sealed class MediumTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            internal object LoadDataTemplate() => CreatePlanningGridCell();
        }

        private sealed class CollapsedTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            internal object LoadDataTemplate() => root.CreateCollapsedRow();
        }

        private sealed class DayNotStartedTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            /// <summary>
            /// This reuses root's existing dayRegistrationBarTemplate. The running bar and the
            /// group header instead build a new DataTemplate on every load before creating its
            /// content.
            /// </summary>
            internal object LoadDataTemplate() => root.dayRegistrationBarTemplate.CreateContent();
        }

        private sealed class DayRunningTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            internal object LoadDataTemplate() => root.CreateDayRunningBarTemplate().CreateContent();
        }

        private sealed class GroupHeaderTemplateLoader
        {
            internal object[] parentValues;
            internal PlanningList root;

            internal object LoadDataTemplate() => root.CreateGroupHeaderTemplate().CreateContent();
        }
    }
}

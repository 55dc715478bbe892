using System.Runtime.CompilerServices;

// Interaction builds the toolbar's context menu with ToolbarContextMenuPopulator.
[assembly: InternalsVisibleTo("Interaction")]

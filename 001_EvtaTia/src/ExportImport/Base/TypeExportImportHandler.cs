using System.Runtime.Serialization;

namespace EvtaTia.ExportImport.Base
{
    /// <summary>
    /// Kinds of export/import handlers
    /// </summary>
    public enum TypeExportImportHandler
    {
        /// <summary>
        /// Serializers that honour EnumMember write these lowercase values. Keep them when renaming
        /// a member.
        /// </summary>
        [EnumMember(Value = "csv")]
        CSV,
        [EnumMember(Value = "json")]
        JSON,
        [EnumMember(Value = "xlsx")]
        XLSX,
        [EnumMember(Value = "xml")]
        XML,
        [EnumMember(Value = "yaml")]
        YAML,
        [EnumMember(Value = "html")]
        HTML
    }
}

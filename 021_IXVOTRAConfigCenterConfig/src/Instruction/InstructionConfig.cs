using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.ConfigCenter.Instruction
{
    /// <summary>
    /// A remote command set the controller can load: its name and the DLL that holds it (empty for
    /// the built-in SCPI).
    /// </summary>
    public class InstructionConfigItem
    {
        public string Name { get; set; }
        public string Dll { get; set; }
        public bool Enable { get; set; } = true;
        public bool IsSupportConfig { get; set; } = false;

        public InstructionConfigItem(string name, string dll)
        {
            Name = name;
            Dll = dll;
        }
    }

    /// <summary>
    /// The command sets, stored as one text value: items split by ';', fields by '|'
    /// (Name|Dll|Enable|IsSupportConfig).
    /// </summary>
    public class InstructionConfig
    {
        const char ItemSeparator = ';';
        const char FieldSeparator = '|';

        public List<InstructionConfigItem> Items { get; set; } = new List<InstructionConfigItem>();

        public static IEnumerable<InstructionConfigItem> ParaseItemsFromText(string text)
        {
            foreach (var entry in (text ?? string.Empty).Split(new[] { ItemSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = entry.Split(FieldSeparator);
                if (string.IsNullOrWhiteSpace(fields[0]))
                    continue;
                var item = new InstructionConfigItem(fields[0].Trim(), fields.Length > 1 ? fields[1].Trim() : string.Empty);
                if (fields.Length > 2 && bool.TryParse(fields[2], out bool enable))
                    item.Enable = enable;
                if (fields.Length > 3 && bool.TryParse(fields[3], out bool isSupportConfig))
                    item.IsSupportConfig = isSupportConfig;
                yield return item;
            }
        }

        public static string GetText(List<InstructionConfigItem> items)
            => string.Join(ItemSeparator.ToString(), items.Select(o => string.Join(FieldSeparator.ToString(), o.Name, o.Dll ?? string.Empty, o.Enable, o.IsSupportConfig)));
    }
}

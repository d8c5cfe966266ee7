/*
 * Checks three helpers on small local input. Image lookup runs on a message that has no image,
 * text replacement runs in a Latin-1 file that must keep its code page, and a registry binding
 * saves on an all-properties change and reads a negative decimal back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using DRAREREX.Misc;
using Microsoft.Win32;
using Xunit;

/// <summary>007's helpers on plain input: MsgHelper, FileProcessor, RegistryBinding (Mono keeps the registry in files).</summary>
public class HelperTests
{
    [Fact]
    public void MsgHelperGivesNullForAnAbsentImage()
    {
        Assert.Null(MsgHelper.GetImage(new Msg("T", "1", "A"), "Photo"));
    }

    [Fact]
    public void FileProcessorReadsTheFileInItsCodePage()
    {
        string file = Path.GetTempFileName();
        var latin1 = Encoding.GetEncoding("iso-8859-1");
        // é and è survive as single Latin-1 bytes only if Replace reads and writes with the
        // encoding it is given.
        File.WriteAllText(file, "café au lait", latin1);
        Assert.True(FileProcessor.Replace(file, "lait", "crème", latin1));
        Assert.Equal("café au crème", File.ReadAllText(file, latin1));
        File.Delete(file);
    }

    class Source : INotifyPropertyChanged
    {
        public decimal Amount { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A null property name signals that all properties changed, which is the notification the
        /// binding must answer by saving.
        /// </summary>
        public void AllChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }

    [Fact]
    public void RegistryBindingSavesOnAllChangedAndLoadsANegativeDecimal()
    {
        string key = @"SOFTWARE\DRAREREX\test-" + Guid.NewGuid().ToString("N");
        var source = new Source();
        var binding = new RegistryBinding(source, true);
        try
        {
            binding.BindUsingFullPath(() => source.Amount, key, "Amount", "0");
            source.Amount = -2.5m;
            source.AllChanged();
            // The value is reset before Load, so the assertion can pass only if Load brought -2.5
            // back from the registry.
            source.Amount = 0;
            binding.Load();
            Assert.Equal(-2.5m, source.Amount);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }
    }
}

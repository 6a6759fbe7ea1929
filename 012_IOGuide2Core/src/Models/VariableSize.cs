/*
 * Channel number and size pair parsed from text.
 */
using System;
using System.Text.RegularExpressions;

namespace IOGuide2.Core.Models
{
  public class VariableSize
  {
    public byte Channel { get; }
    public byte Size { get; }
    private static readonly string s_pattern = @"\[(\d+)\]:\s*(\d+)";

    public VariableSize(byte channel, byte size)
    {
      Channel = channel;
      Size = size;
    }

    public static VariableSize Parse(string value)
    {
      try
      {
        // Text like "[2]: 16" gives channel 2 and size 16; a plain number like "16" gives channel
        // 0.
        var match = Regex.Match(value, s_pattern);
        if (match.Success)
        {
          return new VariableSize(byte.Parse(match.Groups[1].Value), byte.Parse(match.Groups[2].Value));
        }
        else
        {
          return new VariableSize(0, byte.Parse(value));
        }
      }
      catch
      {
        // Any failure, including a number above 255, becomes a FormatException that names the
        // input.
        throw new FormatException($"Failed to parse '{value}' as {nameof(VariableSize)}");
      }
    }
  }
}

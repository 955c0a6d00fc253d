using System.Globalization;
using System.IO;
using System.Windows.Controls;
using SelveLix.Console.Utility;
using SelveLix.Console.Validation;
using Xunit;

public class ValidationTests
{
    private static ValidationResult Check(ValidationRule rule, object value) { return rule.Validate(value, CultureInfo.InvariantCulture); }

    [Fact]
    public void TemperatureRangeFollowsTheUnits()
    {
        var rule = new TemperatureRangeValidationRule { Units = "C" };
        ValidationResult result = Check(rule, "130");
        Assert.False(result.IsValid);
        Assert.Equal("The range must be between -55°C and 125°C.", result.ErrorContent);
        rule.Units = "F";
        Assert.True(Check(rule, "130").IsValid);
        Assert.False(Check(rule, "abc").IsValid);
    }

    [Fact]
    public void IntegerRangeIsInclusiveAndCanBeDisabled()
    {
        var rule = new IntegerRangeValidationRule { MinimumRange = 1, MaximumRange = 65535, ErrorMessage = "port" };
        Assert.True(Check(rule, "65535").IsValid);
        Assert.Equal("port", Check(rule, 0).ErrorContent);
        rule.IsEnabled = false;
        Assert.True(Check(rule, 0).IsValid);
    }

    [Fact]
    public void IntegerRangeRefusesTextThatIsNotANumber()
    {
        var rule = new IntegerRangeValidationRule { MinimumRange = 1, MaximumRange = 65535, ErrorMessage = "port" };
        Assert.Equal("port", Check(rule, "25a").ErrorContent);
    }

    [Fact]
    public void EmailAndRegexRules()
    {
        var email = new EmailValidationRule { AllowMultipleAddresses = true };
        Assert.True(Check(email, "ops@example.com").IsValid);
        Assert.Equal("Not a valid email address.", Check(email, "ops").ErrorContent);
        var negative = new RegexValidationRule { Expression = "^public$", IsNegative = true };
        Assert.False(Check(negative, "PUBLIC").IsValid);
        Assert.True(Check(negative, "private").IsValid);
    }

    [Fact]
    public void RequiredAndPathRules()
    {
        Assert.False(Check(new RequiredValidationRule(), "").IsValid);
        Assert.True(Check(new RequiredValidationRule(), "x").IsValid);
        string dir = Path.GetTempPath(), file = Path.GetTempFileName();
        var folder = new DirectoryExistsValidationRule { ErrorMessage = "The specified directory does not exist." };
        Assert.True(Check(folder, dir).IsValid);
        Assert.Equal(folder.ErrorMessage, Check(folder, Path.Combine(dir, "missing-025")).ErrorContent);
        Assert.True(Check(new FileExistsValidationRule(), file).IsValid);
        Assert.False(Check(new FileExistsValidationRule(), dir).IsValid);
        File.Delete(file);
    }

    [Fact]
    public void NumericBoxesBlockOtherInput()
    {
        // The PreviewTextInput handlers set Handled (blocked) to these results.
        Assert.False(DigitChecker.IsValidPositiveWhole("15"));
        Assert.True(DigitChecker.IsValidPositiveWhole("-"));
        Assert.False(DigitChecker.IsValidReal("-2.5"));
        Assert.True(DigitChecker.IsValidReal("e"));
    }
}

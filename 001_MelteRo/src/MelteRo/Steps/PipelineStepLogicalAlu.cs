/*
 * Implements the arithmetic, bitwise, comparison, branching and flow-control steps of a step
 * pipeline. Each step reads the previous output from Pipeline.LastResult, its own text Operand, or
 * named entries in Pipeline.Parameters. It returns its output through the out parameter of
 * Execute, with true for success and false for failure, and most failure paths record text through
 * AddResultDetails. The Compare, Contains, GreaterThan and LessThan steps store their outcome in
 * Pipeline.ConditionCode and pass LastResult through unchanged, so a later branch step can read
 * that flag in GetNextStep. Branch, skip and halt steps override GetNextStep to choose the
 * following step by label or offset, keeping Pipeline.ExecuteNextOrderNumber in step with that
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace MelteRo.Steps
{
   /// <summary>
   /// Multiplies the previous integer result by the integer Operand and returns the product as
   /// invariant-culture text.
   /// </summary>
   internal class PipelineStepMultiply : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         // Shared base-class input check; on failure its message becomes the step result, so the
         // next step sees the message text instead of a number.
         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         // Both values are parsed with the invariant culture, so text written by earlier steps
         // through ToString(CultureInfo.InvariantCulture) reads back the same on any machine.
         int operand = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);
         int workingValue = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);

         // Example: LastResult "6" and Operand "7" give 42, which is returned as the string "42".
         int result = workingValue * operand;

         Log.DebugFormat("  PipelineStep #{0} Multiply: {1} * {2} = {3}",
                              Pipeline.ExecuteNextOrderNumber,
                              workingValue,
                              operand,
                              result);

         // The result is returned as text, not as an int, because the following arithmetic and
         // bitwise steps parse LastResult from a string.
         stepResult = result.ToString(CultureInfo.InvariantCulture);
         return true;
      }
   }

   /// <summary>
   /// Integer division of the previous result by the Operand, with an explicit guard against a zero
   /// divisor.
   /// </summary>
   internal class PipelineStepDivide : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         int operand = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);
         int workingValue = Convert.ToInt32(Pipeline.LastResult, CultureInfo.InvariantCulture);

         // The zero check runs before the division so that a zero divisor becomes a logged step
         // failure instead of a DivideByZeroException.
         if (operand == 0)
         {
            string resultMessage = string.Format("  PipelineStep #{0} Divide: {1} / {2} = {3}", Pipeline.ExecuteNextOrderNumber,
                                                 workingValue,
                                                 operand,
                                                 "Division by Zero Error");
            // The detailed message goes to the result details, while the step result carries only
            // the short error text.
            AddResultDetails(resultMessage);
            stepResult = "Error: Division by Zero!";
            return false;
         }

         // Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3.
         int result = workingValue / operand;

         Log.DebugFormat("  PipelineStep #{0} Divide: {1} / {2} = {3}",
                              Pipeline.ExecuteNextOrderNumber,
                              workingValue,
                              operand,
                              result);

         stepResult = result.ToString(CultureInfo.InvariantCulture);
         return true;
      }
   }

   /// <summary>
   /// ANDs the previous result with the value of the pipeline parameter "mask", working in 64-bit
   /// longs.
   /// </summary>
   internal class PipelineStepBitwiseAnd : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         object maskParameter;
         // The return value of TryGetValue is ignored; when "mask" is absent maskParameter stays
         // null, and Convert.ToInt64 turns a null object into 0, so the AND then yields 0.
         Pipeline.Parameters.TryGetValue("mask", out maskParameter);

         long maskValue = Convert.ToInt64(maskParameter, CultureInfo.InvariantCulture);

         long workingValue;

         try
         {
            // LastResult is cast to string here, so this step expects the previous step to have
            // produced text; a non-numeric string is caught below and reported as a failure.
            workingValue = Convert.ToInt64((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
         }
         catch (FormatException)
         {
            string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

            stepResult = errorMessage;
            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         // Example: LastResult "12" (0xC) with mask 10 (0xA) gives 8 (0x8), returned as "8"; the
         // debug log shows the operands in hexadecimal.
         long result = workingValue & maskValue;

         Log.Debug("  PipelineStep BitwiseAnd: 0x" + workingValue.ToString("X", CultureInfo.InvariantCulture) + " & 0x" + maskValue.ToString("X", CultureInfo.InvariantCulture) + " = 0x" + result.ToString("X", CultureInfo.InvariantCulture));

         stepResult = result.ToString(CultureInfo.InvariantCulture);
         return true;
      }
   }

   /// <summary>
   /// ORs the previous result with the value of the pipeline parameter "mask", using the same
   /// lookup and parsing rules as the AND step.
   /// </summary>
   internal class PipelineStepBitwiseOr : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         object maskParameter;
         // A missing "mask" parameter leaves the object null, which converts to 0, so the OR
         // returns the working value unchanged.
         Pipeline.Parameters.TryGetValue("mask", out maskParameter);

         long maskValue = Convert.ToInt64(maskParameter, CultureInfo.InvariantCulture);

         long workingValue;

         try
         {
            workingValue = Convert.ToInt64((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
         }
         catch (FormatException)
         {
            string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

            stepResult = errorMessage;
            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         // Example: LastResult "12" (0xC) OR mask 10 (0xA) gives 14 (0xE), returned as "14".
         long result = workingValue | maskValue;

         Log.Debug("  PipelineStep BitwiseOr: 0x" + workingValue.ToString("X", CultureInfo.InvariantCulture) + " | 0x" + maskValue.ToString("X", CultureInfo.InvariantCulture) + " = 0x" + result.ToString("X", CultureInfo.InvariantCulture));

         stepResult = result.ToString(CultureInfo.InvariantCulture);
         return true;
      }
   }

   /// <summary>
   /// Computes the bitwise complement of either a named parameter, a literal Operand, or the
   /// previous result, depending on what the Operand holds.
   /// </summary>
   internal class PipelineStepBitwiseNot : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         long valueToNot;

         bool freeValueSpecified = false;
         string freeValueName = string.Empty;

         // Any non-null Operand switches the step into free-value mode; the parameter key is the
         // Operand with every "$" removed, so "$flags" uses key "flags".
         if (Operand != null)
         {
            freeValueSpecified = true;
            freeValueName = Operand.Replace("$", string.Empty);
         }

         if (freeValueSpecified)
         {
            // A leading "$" means the Operand names a pipeline parameter; when that parameter is
            // absent TryGetValue leaves null and the value to complement becomes 0.
            if (Operand.StartsWith("$"))
            {
               object integerString;
               Pipeline.Parameters.TryGetValue(freeValueName, out integerString);

               valueToNot = Convert.ToInt64(integerString, CultureInfo.InvariantCulture);
            }
            else
            {
               // Without a "$" the Operand itself is parsed as the number, and text that is not an
               // integer ends the step with a logged failure.
               try
               {
                  valueToNot = Convert.ToInt64(Operand, CultureInfo.InvariantCulture);
               }
               catch (FormatException)
               {
                  string errorMessage = "  Operand literal is not a valid integer.  Input Validation failed.";

                  stepResult = errorMessage;
                  Log.Error(errorMessage);
                  AddResultDetails(errorMessage);

                  return false;
               }
            }
         }
         else
         {
            // With no Operand the step works on the previous result, which must be a string
            // holding an integer.
            try
            {
               valueToNot = Convert.ToInt64((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
               string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

               stepResult = errorMessage;
               Log.Error(errorMessage);
               AddResultDetails(errorMessage);

               return false;
            }
         }

         // Two's-complement NOT: ~5 gives -6, and ~0 gives -1.
         long result = ~valueToNot;

         Log.Debug("  PipelineStep BitwiseNot: ~ 0x" + valueToNot.ToString("X", CultureInfo.InvariantCulture) + " = 0x" + result.ToString("X", CultureInfo.InvariantCulture));

         // In free-value mode the pipeline value is left untouched and the complement is stored
         // back into Parameters under freeValueName as a long, not as text.
         if (freeValueSpecified)
         {
            stepResult = Pipeline.LastResult;

            // Remove and then Add replaces any existing entry, so the key ends up holding only the
            // new complement.
            Pipeline.Parameters.Remove(freeValueName);
            Pipeline.Parameters.Add(freeValueName, result);
         }
         else
         {
            // Without an Operand the complement replaces the running value as invariant-culture
            // text, as the arithmetic steps do.
            stepResult = result.ToString(CultureInfo.InvariantCulture);
         }
         return true;
      }
   }

   /// <summary>
   /// Jumps to the step named by Operand when the last comparison set ConditionCode to true;
   /// otherwise execution continues with the following step.
   /// </summary>
   internal class PipelineStepBranchIfEqual : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         // Execute only checks that a branch target is present; the branch decision itself is made
         // later, in GetNextStep.
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";

            string errorMessage = string.Format("PipelineStep BranchIfEqual operand is null.  An operand to compare against must be provided.  Input Validation failed.");

            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         // The previous result is passed through unchanged so that the step after the branch still
         // sees the compared value.
         stepResult = Pipeline.LastResult;
         return true;
      }

      public override PipelineStep GetNextStep()
      {
         // ConditionCode is set by an earlier Compare, Contains, GreaterThan or LessThan step;
         // this step does not evaluate anything itself.
         if (Pipeline.ConditionCode == true)
         {
            int nextStepNumber;
            // GetStep resolves the Operand as a step label and also reports that step's order
            // number.
            PipelineStep nextStep = Pipeline.GetStep(Operand, out nextStepNumber);
            // ExecuteNextOrderNumber - 1 is logged as this step's own number, matching how the
            // other flow steps log their position.
            Log.DebugFormat("  PipelineStep #{0} BranchIfEqual branching to step #{1} ({2})",
                            Pipeline.ExecuteNextOrderNumber - 1,
                            nextStepNumber,
                            Operand);
            // The order number is moved to the branch target so that numbering continues from
            // there and not from the position after the branch.
            Pipeline.ExecuteNextOrderNumber = nextStepNumber;
            return nextStep;
         }
         else
         {
            Log.DebugFormat("  PipelineStep #{0} BranchIfEqual fell through to next step.",
                            Pipeline.ExecuteNextOrderNumber - 1);

            // Falling through defers to the base class, which supplies the step that would
            // normally follow.
            return base.GetNextStep();
         }
      }
   }

   /// <summary>
   /// Mirror of the branch-if-equal step: it jumps to the labelled step when ConditionCode is false
   /// and falls through when it is true.
   /// </summary>
   internal class PipelineStepBranchIfNotEqual : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            string errorMessage = string.Format("PipelineStep BranchIfNotEqual operand is null.  An operand to compare against must be provided.  Input Validation failed.");

            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         stepResult = Pipeline.LastResult;
         return true;
      }

      public override PipelineStep GetNextStep()
      {
         // A false ConditionCode takes the branch, so after a failed comparison control moves to
         // the step named by Operand.
         if (Pipeline.ConditionCode == false)
         {
            int nextStepNumber;
            PipelineStep nextStep = Pipeline.GetStep(Operand, out nextStepNumber);
            Log.DebugFormat("  PipelineStep #{0} BranchIfNotEqual branching to step #{1} ({2})",
                            Pipeline.ExecuteNextOrderNumber - 1,
                            nextStepNumber,
                            Operand);
            Pipeline.ExecuteNextOrderNumber = nextStepNumber;
            return nextStep;
         }
         else
         {
            Log.DebugFormat("  PipelineStep #{0} BranchIfNotEqual fell through to next step.",
                            Pipeline.ExecuteNextOrderNumber - 1);

            return base.GetNextStep();
         }
      }
   }

   /// <summary>
   /// Unconditional jump to the step labelled by Operand, regardless of ConditionCode.
   /// </summary>
   internal class PipelineStepBranchAlways : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         // The null check in Execute is the only guard on the label used by GetNextStep.
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            string errorMessage = string.Format("PipelineStep BranchAlways operand is null.  An operand to compare against must be provided.  Input Validation failed.");

            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         stepResult = Pipeline.LastResult;
         return true;
      }

      /// <summary>
      /// No condition is read; the target is resolved and ExecuteNextOrderNumber is moved to it on
      /// every call.
      /// </summary>
      public override PipelineStep GetNextStep()
      {
         int nextStepNumber;
         PipelineStep nextStep = Pipeline.GetStep(Operand, out nextStepNumber);
         Log.DebugFormat("  PipelineStep #{0} BranchAlways branching to step #{1} ({2})",
                         Pipeline.ExecuteNextOrderNumber - 1,
                         nextStepNumber,
                         Operand);
         Pipeline.ExecuteNextOrderNumber = nextStepNumber;
         return nextStep;
      }
   }

   /// <summary>
   /// Tests the previous result for equality with the Operand or with a referenced parameter, and
   /// records the outcome in ConditionCode for a following branch step.
   /// </summary>
   internal class PipelineStepCompare : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         // A null previous result fails the step and also marks the whole config item response as
         // Failed with reason InvalidInput.
         if (Pipeline.LastResult == null)
         {
            stepResult = "ERROR_NULL_INPUT";
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
            string errorMessage = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
            Log.Error(errorMessage);
            AddResultDetails(errorMessage);
            return false;
         }

         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
            string errorMessage = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");

            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }
         // compareTo starts as the literal Operand and is replaced only when the Operand refers to
         // a parameter.
         string compareTo = Operand;
         if (Operand.StartsWith("$"))
         {
            object parameterObject;
            // Replace removes every "$", not just the leading one, so "$a$b" looks up the key
            // "ab".
            string parameterName = Operand.Replace("$", string.Empty);
            bool success = Pipeline.Parameters.TryGetValue(parameterName, out parameterObject);
            if (success == true)
            {
               compareTo = parameterObject.ToString();
            }
            else 
            {
               // The error result carries the missing parameter's name, for example
               // "ERROR_NULL_PARAMETER:model" for Operand "$model".
               stepResult = "ERROR_NULL_PARAMETER:" + parameterName;
               Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
               Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
               AddResultDetails("Invalid Input in PipelineStep");
               return false;
            }
            
         }

         // The comparison mode is chosen from the runtime type of the previous result: bool or
         // string. Any other type leaves ConditionCode as earlier steps set it.
         Type operandType = Pipeline.LastResult.GetType();
         if (operandType == typeof(bool))
         {
            // Convert.ToBoolean accepts "true" and "false" in any letter case, so Operand "True"
            // compares equal to a boolean true result.
            bool convertedCompareTo = Convert.ToBoolean(compareTo, CultureInfo.InvariantCulture);
            bool workingValue = (bool)Pipeline.LastResult;
            
            if (workingValue == convertedCompareTo)
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Compare results: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " == " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(convertedCompareTo));
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Compare results: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " != " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(convertedCompareTo));
               Pipeline.ConditionCode = false;
            }
         }
         else if (operandType == typeof(string))
         {
            string workingValue = (string)Pipeline.LastResult;

            // String equality here is ordinal and case-sensitive: "ABC" does not equal "abc".
            if(workingValue.Equals(compareTo))
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Compare results: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " == " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareTo));
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Compare results: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " != " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareTo));
               Pipeline.ConditionCode = false;
            }
         }

         Log.Debug("    Compare set pipeline.ConditionCode to: " + Pipeline.ConditionCode.ToString());

         // The compared value, not the boolean outcome, becomes the step result, so a chain of
         // compares can test the same value several times.
         stepResult = Pipeline.LastResult;
         return true;
      }
   }

   /// <summary>
   /// Sets ConditionCode to whether the previous result contains the Operand text, or the text of a
   /// referenced parameter, as a case-sensitive substring.
   /// </summary>
   internal class PipelineStepContains : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         // The Operand is checked after the shared input check, so invalid input is reported
         // before a missing Operand.
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
            string errorMessage = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");
            AddResultDetails(errorMessage);
            Log.Error(errorMessage);

            return false;
         }

         string containedValue;

         // The key is computed before the "$" test but is used only when the Operand starts with
         // "$".
         string paramName = Operand.Replace("$", string.Empty);
         if (Operand.StartsWith("$"))
         {
            object operandValueObject;

            Pipeline.Parameters.TryGetValue(paramName, out operandValueObject);
            // A parameter that is missing or stored as null both fail the step, because
            // TryGetValue leaves null in either case.
            if (operandValueObject == null)
            {
               stepResult = "ERROR_NULL_PARAMETER:" + paramName;
               Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
               Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
               AddResultDetails("Invalid Input in PipelineStep");
               return false;
            }
            containedValue = operandValueObject.ToString();
         }
         else
         {
            containedValue = Operand;
         }

         // Contains is an ordinal, case-sensitive search: "Printer-01" contains "01" but not
         // "printer".
         bool condition = Pipeline.LastResult.ToString().Contains(containedValue);
         Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Contains: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(Pipeline.LastResult) + " contains " + containedValue + " = " + condition.ToString());

         Pipeline.ConditionCode = condition;

         Log.Debug("    Compare set pipeline.ConditionCode to: " + Pipeline.ConditionCode.ToString());

         stepResult = Pipeline.LastResult;
         return true;
      }
   }

   /// <summary>
   /// Sets ConditionCode to whether the previous result is greater than the pipeline parameter
   /// "compareTo", comparing as decimals or as ints depending on the parameter "type".
   /// </summary>
   internal class PipelineStepGreaterThan : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         object compareToParameter;
         // A missing "compareTo" parameter leaves null, which Convert turns into 0, so the test
         // becomes "greater than zero".
         Pipeline.Parameters.TryGetValue("compareTo", out compareToParameter);

         object typeOfData;
         Pipeline.Parameters.TryGetValue("type", out typeOfData);
         // Only the exact text "Decimal" selects decimal comparison; a missing or different "type"
         // value falls back to 32-bit integers.
         if (typeOfData != null && (string)typeOfData == "Decimal")
         {
            decimal compareToValue = Convert.ToDecimal(compareToParameter, CultureInfo.InvariantCulture);
            decimal workingValue;

            try
            {
               // Example: LastResult "2.5" against compareTo "2.49" gives true in decimal mode; in
               // integer mode the same "2.5" throws FormatException and the step fails.
               workingValue = Convert.ToDecimal((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
               string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

               stepResult = errorMessage;
               Log.Error(errorMessage);
               AddResultDetails(errorMessage);

               return false;
            }

            if (workingValue > compareToValue)
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " GreaterThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " > " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + true.ToString());
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " GreaterThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " > " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + false.ToString());
               Pipeline.ConditionCode = false;
            }
         }
         else
         {
            int compareToValue = Convert.ToInt32(compareToParameter, CultureInfo.InvariantCulture);
            int workingValue;

            try
            {
               workingValue = Convert.ToInt32((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
               string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

               stepResult = errorMessage;
               Log.Error(errorMessage);
               AddResultDetails(errorMessage);

               return false;
            }

            // Example: LastResult "10" with compareTo 7 sets ConditionCode to true; "7" with 7
            // sets it to false, because the test is strict.
            if (workingValue > compareToValue)
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " GreaterThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " > " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + true.ToString());
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " GreaterThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " > " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + false.ToString());
               Pipeline.ConditionCode = false;
            }
         }

         Log.Debug("    Compare set pipeline.ConditionCode to: " + Pipeline.ConditionCode.ToString());

         // The compared value is passed through unchanged, so a branch step following this one
         // still sees the original number.
         stepResult = Pipeline.LastResult;
         return true;
      }
   }

   /// <summary>
   /// Sets ConditionCode to whether the previous result is less than the pipeline parameter
   /// "compareTo", with the same "type" and parsing rules as the greater-than step.
   /// </summary>
   internal class PipelineStepLessThan : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         object compareToParameter;
         Pipeline.Parameters.TryGetValue("compareTo", out compareToParameter);

         object typeOfData;
         Pipeline.Parameters.TryGetValue("type", out typeOfData);
         // As in the greater-than step, only "type" equal to "Decimal" switches to decimal
         // parsing; otherwise both sides must be 32-bit integers.
         if (typeOfData != null && (string)typeOfData == "Decimal")
         {
            decimal compareToValue = Convert.ToDecimal(compareToParameter, CultureInfo.InvariantCulture);
            decimal workingValue;

            try
            {
               workingValue = Convert.ToDecimal((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
               string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

               stepResult = errorMessage;
               Log.Error(errorMessage);
               AddResultDetails(errorMessage);

               return false;
            }

            if (workingValue < compareToValue)
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " LessThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " < " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + true.ToString());
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " LessThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " < " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + false.ToString());
               Pipeline.ConditionCode = false;
            }
         }
         else
         {
            int compareToValue = Convert.ToInt32(compareToParameter, CultureInfo.InvariantCulture);
            int workingValue;

            try
            {
               workingValue = Convert.ToInt32((string)Pipeline.LastResult, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
               string errorMessage = "  pipeline.LastResult is not a valid integer.  Previous pipeline step probably failed.  Input Validation failed.";

               stepResult = errorMessage;
               Log.Error(errorMessage);
               AddResultDetails(errorMessage);

               return false;
            }

            // The test is strict: "5" against 5 sets ConditionCode to false, and "4" against 5
            // sets it to true.
            if (workingValue < compareToValue)
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " LessThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " < " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + true.ToString());
               Pipeline.ConditionCode = true;
            }
            else
            {
               Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " LessThan: " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(workingValue) + " < " + Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(compareToValue) + " = " + false.ToString());
               Pipeline.ConditionCode = false;
            }
         }

         Log.Debug("    Compare set pipeline.ConditionCode to: " + Pipeline.ConditionCode.ToString());

         stepResult = Pipeline.LastResult;
         return true;
      }
   }

   /// <summary>
   /// Inverts a boolean held as text in the previous result and returns the inverted value as text.
   /// </summary>
   internal class PipelineStepBooleanNot : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }

         bool boolValue;
         try
         {
            // Convert.ToBoolean parses "true" and "false" in any letter case; other text is caught
            // below and reported as a failure.
            boolValue = Convert.ToBoolean(Pipeline.LastResult, CultureInfo.InvariantCulture);
         }
         catch (FormatException)
         {
            string errorMessage = "  Pipeline input is not a valid boolean.  Input Validation failed.";

            stepResult = errorMessage;
            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         // Example: input "true" gives "False" and input "FALSE" gives "True", since bool.ToString
         // writes the capitalised form.
         stepResult = (!boolValue).ToString(CultureInfo.InvariantCulture);

         Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " BooleanNot: ~" + boolValue.ToString(CultureInfo.InvariantCulture) + " = " + (!boolValue).ToString(CultureInfo.InvariantCulture));
         return true;
      }
   }

   /// <summary>
   /// Ends step execution: Execute passes the current value through and GetNextStep returns no
   /// further step.
   /// </summary>
   internal class PipelineStepHalt : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         stepResult = Pipeline.LastResult;
         return true;
      }

      public override PipelineStep GetNextStep()
      {
         Log.Debug("  PipelineStep #" + (Pipeline.ExecuteNextOrderNumber - 1).ToString() + " Halt:  pipeline execution ended normally.");

         // Returning null instead of a step is how this class marks the end of execution, which
         // the log line above reports as a normal end.
         return null;
      }
   }

   /// <summary>
   /// Performs a case-insensitive contains test when the Operand names a parameter, and, when the
   /// Operand text includes "value", rebuilds a "|"-separated list of authentication methods from
   /// live device queries.
   /// </summary>
   internal class PipelineStepContainsCaseInsensitive : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         string validationMessage;

         if (!ValidateInput(typeof(string), out validationMessage))
         {
            stepResult = validationMessage;
            return false;
         }
         
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
            string errorMessage = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");
            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         // A temporary "portOverride" entry is added to the parameters while this step runs; it is
         // removed before the missing-parameter return and again at the normal end.
         Pipeline.Parameters.Add("portOverride", 7627);

         // containedValue starts as null and is filled in only by the "$" branch or the "value"
         // branch, so an Operand that matches neither makes the step result null.
         string containedValue = null;

         string paramName = Operand.Replace("$", string.Empty);
         // Only a "$" Operand is looked up and tested; a literal Operand skips the contains test
         // and leaves ConditionCode unchanged.
         if (Operand.StartsWith("$"))
         {
            object operandValueObject;

            Pipeline.Parameters.TryGetValue(paramName, out operandValueObject);
            if (operandValueObject == null)
            {
               Pipeline.Parameters.Remove("portOverride");
               stepResult = "ERROR_NULL_PARAMETER:" + paramName;
               Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
               Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
               AddResultDetails("Invalid Input in PipelineStep");
               return false;
            }
            containedValue = operandValueObject.ToString();

            // This exact parameter value short-circuits the step: the pipeline result is set to
            // Success with a dedicated reason, and the step returns false while passing LastResult
            // through.
            if (containedValue == "DOD CAC")
            {
               Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
               Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DodSmartCardCannotBeImplemented;
               AddResultDetails("DodSmartCard Cannot Be Implemented since Dod smart card and smart card have same device value");
               stepResult = Pipeline.LastResult;
               return false;
            }
            

            // Both sides are upper-cased with the invariant culture, so "Smart Card" matches
            // "smart card"; the outcome goes to ConditionCode.
            bool condition = Pipeline.LastResult.ToString().ToUpperInvariant().Contains(containedValue.ToUpperInvariant());
            Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber.ToString() + " Contains: " + Pipeline.LastResult.ToString() + " contains " + containedValue + " = " + condition.ToString());

            Pipeline.ConditionCode = condition;

            Log.Debug("    Compare set pipeline.ConditionCode to: " + Pipeline.ConditionCode.ToString());
         }

         // This check looks for "value" anywhere in the Operand text, so an Operand such as
         // "$value" runs both the contains test and the list rebuild.
         if (Operand.Contains("value"))
         {
                  List<string> SecurityMethods = new List<string>();
                  // The previous result is split on "|"; each entry is kept, renamed or dropped
                  // depending on its name and on the device's enable state.
                  foreach (string UuidAllowed in Pipeline.LastResult.ToString().Split('|'))
                  {
                     // The local-device entry is always kept, under the short name "Local",
                     // without a device query.
                     if (UuidAllowed == "Local Device")
                     {
                        SecurityMethods.Add("Local");
                     }
                     else if (UuidAllowed == "LDAP")
                     {
                        // The XPath selects the EnableDisable value of the authentication agent
                        // with the given name from the "/security" resource; only the exact text
                        // "enabled" keeps the entry.
                        var settingsOptionXpath = "//security:AuthenticationAgent[dd:AuthenticationAgentName='LDAP']/dd:EnableDisable";
                        string Result = NetworkManager.GetXmlRestValue(Pipeline, "/security", new Pipes.XmlSelectionParams() { Xpath = settingsOptionXpath }, null, "GetRequestJedi.SecurityService");

                        if (Result == "enabled")
                        {
                           SecurityMethods.Add("Ldap");
                        }
                     }
                     else if (UuidAllowed == "Smart Card")
                     {

                        // An enabled smart-card agent is added under a different fixed label, not
                        // under its own name.
                        var settingsOptionXpath = "//security:AuthenticationAgent[dd:AuthenticationAgentName='Smart Card']/dd:EnableDisable";
                        string Result = NetworkManager.GetXmlRestValue(Pipeline, "/security", new Pipes.XmlSelectionParams() { Xpath = settingsOptionXpath }, null, "GetRequestJedi.SecurityService");

                        if (Result == "enabled")
                        {
                           SecurityMethods.Add("HP AC");
                        }
                     }
                     else
                     {
                        // Any other entry is queried by its own name and, when enabled, kept
                        // unchanged, so "A|B" with only B enabled contributes just "B".
                        var settingsOptionXpath = "//security:AuthenticationAgent[dd:AuthenticationAgentName='" + UuidAllowed + "']/dd:EnableDisable";
                        string Result = NetworkManager.GetXmlRestValue(Pipeline, "/security", new Pipes.XmlSelectionParams() { Xpath = settingsOptionXpath }, null, "GetRequestJedi.SecurityService");

                        if (Result == "enabled")
                        {
                           SecurityMethods.Add(UuidAllowed);
                        }
                     }
                  }

                  // Example: "Local Device|LDAP" with LDAP enabled becomes "Local|Ldap"; with LDAP
                  // disabled it becomes "Local".
                  containedValue = String.Join("|", SecurityMethods);
         }

         Pipeline.Parameters.Remove("portOverride");
         // The step result is the contained or rebuilt value, not LastResult, so the following
         // step works on this text.
         stepResult = containedValue;
         return true;
      }
   }

   /// <summary>
   /// Passes the previous result through unchanged and leaves ConditionCode and the step order
   /// untouched.
   /// </summary>
   internal class PipelineStepNoOp : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         stepResult = Pipeline.LastResult;
         return true;
      }
   }

   /// <summary>
   /// Moves execution forward or backward by the number of steps given in the Operand.
   /// </summary>
   internal class PipelineStepSkip : PipelineStep
   {
      protected override bool Execute(out object stepResult)
      {
         // Execute only ensures the Operand is present; the jump itself happens in GetNextStep.
         if (Operand == null)
         {
            stepResult = "ERROR_NULL_OPERAND";
            Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
            string errorMessage = string.Format("PipelineStep Skip operand is null.  An operand to indicate the number of steps to skip must be provided.  Input Validation failed.");

            Log.Error(errorMessage);
            AddResultDetails(errorMessage);

            return false;
         }

         stepResult = Pipeline.LastResult;
         return true;
      }

      public override PipelineStep GetNextStep()
      {
         // The Operand is parsed as a signed 32-bit count, so a negative value moves execution
         // backward.
         int skipNumber = Convert.ToInt32(Operand, CultureInfo.InvariantCulture);
         // ExecuteNextOrderNumber - 1 is treated as this step's own number and is used only for
         // the log line.
         int workingStepNumber = Pipeline.ExecuteNextOrderNumber - 1;
         // The offset is added to the number of the step that would run next. Example: for step #4
         // the next number is 5, and Operand "2" makes it 7, skipping steps 5 and 6; Operand "0"
         // changes nothing.
         Pipeline.ExecuteNextOrderNumber += skipNumber;
         Log.DebugFormat("  PipelineStep #{0} Skip branching to step #{1}",
                         workingStepNumber,
                         Pipeline.ExecuteNextOrderNumber);
         // The step is looked up by its order number, unlike the branch steps, which look up a
         // label.
         return Pipeline.GetStep(Pipeline.ExecuteNextOrderNumber);
      }
   }
}

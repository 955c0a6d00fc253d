/*
 * Text field for tax identifiers. Its AssignValue enforces a digit-and-dash layout unless the
 * owner allows editing or supports version 6.0. SetValue stores text as given, so values read in
 * skip those checks.
 */
using System;

namespace App.Transactions {
	internal sealed class TaxIdField : TextField {
        internal TaxIdField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, initial, name, tagName, requirement, returnMode, includeMode) {
        	this.maxLength = 0;
        }

        internal override void SetValue(String newValue) {
            this.text = newValue;
        }

        internal override void AssignValue(String newValue)  {
        	bool valid;
        	String trimmed;
        	int index;
            if(newValue == null) {
                throw new QbStatus(102);
            }
            // In the edit case and the 6.0 case, the value is only trimmed.
            if(OwnerAllowsEdit()) {
                this.text = newValue.Trim();
            } else {
            	if(((QbField)this).GetOwner().IsVersionSupported("6.0")) {
	               	this.text = newValue.Trim();
               } else
               {
					// Layouts accepted after trimming are ten characters as "12-3456789" or eleven
					// as "123-45-6789". Fewer than ten characters, or any other layout, raises
					// status 102.
					if(!newValue.Equals(this.defaultText)) {
						valid = true;
						trimmed = newValue.Trim();
						if(trimmed.Length < 10) {
							throw new QbStatus(102);
						}
			            if(trimmed.Length != 10) {
			                valid = false;
			            } else {
			                for(index = 0; index < 10; index++) {
			                	if(index == 2) {
			                    	valid = valid && trimmed[2] == '-';
			                    } else {
									valid = valid && trimmed[index] >= '0' &&
											 trimmed[index] <= '9';
			                   	}
			                }
			            }
			            if(!valid) {
				            if(trimmed.Length == 11) {
				                valid = true;
				                for(index = 0; index < 11; index++) {
				                	if(index == 3 || index == 6) {
				                    	valid = valid && trimmed[index] == '-';
				                    } else {
				                   		valid = valid && trimmed[index] >= '0' && trimmed[index] <= '9';
				                   	}
				                }
				            }
			        	}
						if(!valid) {
							throw new QbStatus(102);
						}
					}
					// Stores the untrimmed input here, unlike the two branches above.
					this.text = newValue;
				}
			}
		}
    }
}
